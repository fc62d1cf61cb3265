/// <summary>
/// Drag-combine mode. The mixture mode is also read as both.
/// </summary>
public enum CombineBtnMode
{
    mixture, combine_first, feed_first,
    both = mixture
}
