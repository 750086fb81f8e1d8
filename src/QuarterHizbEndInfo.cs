/// <summary>
/// Pairs a sura number with an aya number, both set by the constructor.
/// </summary>
public class QuarterHizbEndInfo
{
    public int suraNumber;
    public int ayaNumber;

    public QuarterHizbEndInfo(int suraNum, int ayaNum)
    {
        suraNumber = suraNum;
        ayaNumber = ayaNum;
    }
}
