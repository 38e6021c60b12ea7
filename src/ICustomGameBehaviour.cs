/// <summary>
/// Contract requiring one parameterless SceneLoaded_Initialize method with no return value.
/// </summary>
public interface ICustomGameBehaviour
{
	void SceneLoaded_Initialize();
}
