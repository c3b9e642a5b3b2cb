// Stand-in for EaseType of the Auto coroutine tween library (not available here): the eases the game uses.
public enum EaseType
{
    Linear,
    QuadIn,
    QuadOut,
    BackIn
}
