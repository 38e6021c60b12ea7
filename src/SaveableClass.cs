/// <summary>
/// Contract pairing a read-write saved index and saved flag with a parameterless Save.
/// </summary>
public interface SaveableClass
{
	int savedIndex { get; set; }

	bool isSaved { get; set; }

	void Save();
}
