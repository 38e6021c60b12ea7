/*
 * Copies a SentMail into serializable fields and back. Save turns the enums into ints, the mail
 * template into a string from GetRef and the custom gift group into the int from GetSaved, then
 * registers this record in SD().listOfSentMail. Load reverses each conversion onto a given or new
 * SentMail and exposes it through loaded.
 */
using System;

namespace OobSave
{
	[Serializable]
	public class SentMail_Save : SaveyDavey
	{
		public string mailTemplate;

		public int fromWhom;

		public int deliverOnDay;

		public int template;

		public string customMessage;

		public bool hasCustomGift;

		public int customGift;

		public override void Save(SaveableClass source)
		{
			// Does nothing when the source is already marked saved, so its savedIndex keeps its
			// earlier value. This method never sets isSaved itself.
			if (!source.isSaved)
			{
				SentMail sentMail = source as SentMail;
				mailTemplate = GetRef(sentMail.mailTemplate);
				fromWhom = (int)sentMail.fromWhom;
				deliverOnDay = sentMail.deliverOnDay;
				template = (int)sentMail.template;
				customMessage = sentMail.customMessage;
				hasCustomGift = sentMail.hasCustomGift;
				customGift = SM().GetSaved(sentMail.customGift);
				sentMail.savedIndex = SM().SaveThis(SD().listOfSentMail, this);
				SM().LogSavedFile(source);
			}
		}

		public override void Load(SaveableClass d = null)
		{
			if (!isLoaded)
			{
				SentMail sentMail = d as SentMail;
				// A missing target, or one that is not a SentMail, gets a fresh instance, so Load
				// can rebuild the mail from save data alone.
				if (sentMail == null)
				{
					sentMail = new SentMail();
				}
				sentMail.mailTemplate = (SendableMailData)(object)LoadRef(mailTemplate);
				sentMail.fromWhom = (NPCName)fromWhom;
				sentMail.deliverOnDay = deliverOnDay;
				sentMail.template = (SentMail.MailMessageTemplate)template;
				sentMail.customMessage = customMessage;
				sentMail.hasCustomGift = hasCustomGift;
				sentMail.customGift = SM().GetLoadedObject<ItemLibrary.ItemAndAmountGroup, ItemLibraryItemAndAmountGroup_Save>(customGift, SD().listOfItemLibraryItemAndAmountGroup);
				loaded = sentMail;
				isLoaded = true;
			}
		}
	}
}
