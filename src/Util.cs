public static class Util
{
    /// <summary>
    /// CLONE_HMS gives "01:02:03"; KOR_HMS gives "1h 2m 3s", leaving out leading zero parts.
    /// </summary>
    public static string GetReplaceSecondsToTime(int seconds, eTimeRegular regular)
    {
        int h = seconds / 3600;
        int m = seconds / 60 % 60;
        int s = seconds % 60;

        if (regular == eTimeRegular.CLONE_HMS)
            return string.Format("{0:00}:{1:00}:{2:00}", h, m, s);

        if (h > 0)
            return string.Format("{0}h {1}m {2}s", h, m, s);
        if (m > 0)
            return string.Format("{0}m {1}s", m, s);
        return string.Format("{0}s", s);
    }

    /// <summary>
    /// Dragons stand on grass (1) and sand (2) only.
    /// </summary>
    public static bool IsBatchTile(this int tileNo)
    {
        return tileNo == 1 || tileNo == 2;
    }
}
