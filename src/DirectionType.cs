/// <summary>
/// The facing that AnimatedPortraitController compares with, as a name for Fungus's "no facing set".
/// </summary>
public static class DirectionType
{
    public const Fungus.FacingDirection None = Fungus.FacingDirection.None;
}
