public enum eTimeRegular
{
    CLONE_HMS,
    KOR_HMS,
}

/// <summary>
/// Dragon attack types; the value indexes the per-type upgrade levels.
/// </summary>
public enum eParticle_Type
{
    White,
    Red,
    Yello,
    Blue,
    Green,
    Hidden,
}

public struct stRankInfo
{
    public int rank;
    public string nick;
    public int score;
}

public struct stMapInfo
{
    public int mapId;
    public int playCnt;
    public string mapData;
    public string mapName;
    public string nick;
}
