/// <summary>
/// A sprite that drifts from its start point to its end point; the result screens put it back at
/// the start before each run.
/// </summary>
public class DriftingSpriteController : TweenPosition
{
}
