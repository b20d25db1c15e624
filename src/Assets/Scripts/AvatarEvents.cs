/// <summary>
/// Parameterless callback signatures for avatar jump and parachute events.
/// </summary>
public delegate void JumpEventHandler();
public delegate void ParachuteEventHandler();

public enum AvatarState
{
}
