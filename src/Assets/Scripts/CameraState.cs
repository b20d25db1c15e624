/// <summary>
/// The camera modes: jump, follow and stay.
/// </summary>
public enum CameraState
{
	JUMP, FOLLOW, STAY
}
