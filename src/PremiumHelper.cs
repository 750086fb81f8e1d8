/*
 * Builds an Arabic notice for suras that fall in the premium span 4 to 17. Both free checks return
 * true for any input, so callers get their answer without consulting that span.
 */
using UnityEngine;

public static class PremiumHelper
{
    private const int firstPremiumSura = 4;
    private const int lastPremiumSura = 17;
    private const bool fullVersion = true;

    public static bool IsRangeFree(AyaRange range)
    {
        return true;
    }

    public static string GetRangePremiumMessage(AyaRange range)
    {
        string message = "";
        // Walks the range's suras inclusively and stops at the first one inside the span; for
        // example, a range from sura 2 to 6 names sura 4, while a range outside the span returns
        // an empty string.
        for (int s = range.startAyaInfo.suraNumber; s <= range.endAyaInfo.suraNumber; ++s)
        {
            if (s >= firstPremiumSura && s <= lastPremiumSura)
            {
                // SURA_NAMES_AR is indexed from zero, hence s - 1.
                message = "سورة " + QuranArrayHelper.SURA_NAMES_AR[s - 1] + " متوفرة في الإصدار الكامل فقط";
                break;
            }
        }

        return message;
    }

    public static string GetSuraPremiumMessage(int suraNumber)
    {
        string message = "";
        if (suraNumber >= firstPremiumSura && suraNumber <= lastPremiumSura)
        {
            message = "سورة " + QuranArrayHelper.SURA_NAMES_AR[suraNumber - 1] + " متوفرة في الإصدار الكامل فقط";
        }

        return message;
    }

    public static bool IsSuraFree(int suraNumber)
    {
        return true;
    }
}
