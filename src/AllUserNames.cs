/*
 * Keeps the saved list of user names in PlayerPrefs under one key and reads or writes the entry
 * chosen by GameManager's selectedUserNameIndex. That same index also builds the key under which
 * each user's settings are stored.
 */
using UnityEngine;
using System.Collections.Generic;

public static class AllUserNames  
{
    private static List<string> allUserNames;

    /// <summary>
    /// This array and EnglishUserNames hold 23 entries each, in matching order.
    /// </summary>
    public static string[] ArabicUserNames = { "محمد", "آمنة", "أحمد", "فاطمة", "طه", "خديجة", "عبدالله", "هديل", "عمر", "سمية", "ابراهيم", "يوسف", "محمود", "عثمان", "سعد", "سلطان", "علي", "سطام", "أبو القاسم", "أبو بكر", "أبو الحسن", "أبو قدامة", "أبو حمزة" };

    public static string[] EnglishUserNames = { "Mohammed", "Amena", "Ahmad", "Fatima", "Taha", "Khadejah", "Abdullah", "Hadeel", "Omar", "Sumayya", "Ibrahim", "Yousef", "Mahmood", "Othman", "Sa'd", "Sultan", "Ali", "Sattam", "Abu AL Qasim", "Abu Bakr", "Abu AL Hasan", "Abu Qudamah", "Abu Hamza" };

    /// <summary>
    /// Loads the stored list, falls back to eight placeholder names when none is stored, and writes
    /// the list back on every call, so the first call seeds the store.
    /// </summary>
    public static List<string> GetAllUserNames() {
        allUserNames = (List<string>)PlayerPrefsHelper.GetObject("allUserNames");
        if (allUserNames == null) {
            allUserNames = new List<string>();
            for (int i = 0; i < 8; i++) {
                allUserNames.Add("مستخدم جديد");
            }
        }

        PlayerPrefsHelper.SetObject("allUserNames",allUserNames);

        return allUserNames;
    }

    public static void SetCurrentUserName(string name)
    {
        allUserNames = GetAllUserNames();
        // The selected index must fall inside the list, which is 0 to 7 for the default list.
        allUserNames[GameManager.Instance().selectedUserNameIndex] = name;
        PlayerPrefsHelper.SetObject("allUserNames", allUserNames);
    }

    public static string GetCurrentUserName()
    {
        return GetAllUserNames()[GameManager.Instance().selectedUserNameIndex];
    }

    public static string GetCurrentUserNameKey()
    {
        // For example, index 2 gives the key User_2.
        return "User_" + GameManager.Instance().selectedUserNameIndex;
    }
}
