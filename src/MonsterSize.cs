/// <summary>
/// Number of grid cells a monster takes.
/// </summary>
public enum MonsterSize
{
    size1 = 1,
    size2 = 2,
    size4 = 4
}
