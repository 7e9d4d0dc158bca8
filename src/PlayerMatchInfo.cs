/// <summary>
/// Per-client gold and score counters, both starting at zero.
/// </summary>
public class PlayerMatchInfo
{
    public int gold;
    public int score;
}
