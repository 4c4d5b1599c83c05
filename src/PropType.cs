/// <summary>
/// Lists five category values, from Information through Biosphere, as a plain enum.
/// </summary>
public enum PropType
{
    Information,
    Atmosphere,
    Hydrosphere,
    Cryosphere,
    Biosphere
}
