/// <summary>
/// Single-method contract requiring a parameterless RecordInstance with no return value.
/// </summary>
public interface IRecordInstance
{
	void RecordInstance();
}
