// Stand-in for Rewired's UI input module (Rewired.Integration.UnityUI): each frame the submit action of its
// Rewired players submits the EventSystem's selected object, as Unity's input modules do; no pointer events.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rewired.Integration.UnityUI
{
	public class RewiredStandaloneInputModule : UIBehaviour
	{
		[SerializeField] private int[] rewiredPlayerIds = new int[] { 0 };
		[SerializeField] private string m_SubmitButton = "UISubmit";

		void Update()
		{
			EventSystem es = GetComponent<EventSystem>();
			if (es == null || !es.isActiveAndEnabled) return;
			GameObject selected = es.currentSelectedGameObject;
			if (selected == null || !selected.activeInHierarchy || !Submitted()) return;
			var data = new BaseEventData(es);
			foreach (ISubmitHandler h in selected.GetComponents<ISubmitHandler>())
				if (((Behaviour)h).isActiveAndEnabled) h.OnSubmit(data);
		}

		bool Submitted()
		{
			foreach (int id in rewiredPlayerIds)
				if (ReInput.players.GetPlayer(id).GetButtonDown(m_SubmitButton)) return true;
			return false;
		}
	}
}
