/*
 * Formats dates as Arabic text in the Hijri and Gregorian calendars and names the weekday. Each
 * part is formatted by setting the culture's ShortDatePattern and keeping the text before the
 * first space.
 */
using System;
using System.Globalization;
	

public static class DateTimeUtility {

	private static string ConvertDateCalendar(DateTime DateConv, string Calendar)
	{
		string day, month, year;
		char[] charSplitter = new char[]{ ' ' };
		string[] months = new string[]{ "محرم", "صفر", "ربيع الأول", "ربيع الثاني", "جمادي الأولى", "جمادي الآخرة", "رجب", "شعبان", "رمضان", "شوال", "ذو القعدة", "ذو الحجة" };
		// ar-SA is chosen for "Hijri" and ar-AE for anything else, so Hijri dates come from
		// ar-SA's default calendar.
		DateTimeFormatInfo dtinf = CultureInfo.CreateSpecificCulture(Calendar == "Hijri" ? "ar-SA" : "ar-AE").DateTimeFormat;
		dtinf.ShortDatePattern = "d";
		day = DateConv.Date.ToString(dtinf).Split(charSplitter)[0];
		if (Calendar == "Gregorian")
		{
			dtinf.ShortDatePattern = "MMMM";
			month = DateConv.Date.ToString(dtinf).Split(charSplitter)[0];
		}
		else
		{
			// Any calendar other than "Gregorian" comes here, and its one-based month number
			// indexes the twelve fixed names.
			dtinf.ShortDatePattern = "M";
			int M = Convert.ToInt32(DateConv.Date.ToString(dtinf).Split(charSplitter)[0]) - 1;
			month = months[M];
		}
		dtinf.ShortDatePattern = "yyyy";
		year = DateConv.Date.ToString(dtinf).Split(charSplitter)[0];
		return day + " " + month + " " + year;
	}

	public static string GetDayOfWeek(DateTime DateConv)
	{
		char[] charSplitter = new char[]{ ' ' };
		DateTimeFormatInfo dtinf = new CultureInfo("ar-ae", false).DateTimeFormat;
		dtinf.Calendar = new GregorianCalendar();
		dtinf.ShortDatePattern = "dddd";
		return DateConv.Date.ToString(dtinf).Split(charSplitter)[0];
	}
	
	public static bool IsFridayOrSaturday(DateTime dt) {
		var day = GetDayOfWeek(dt);
		// The comparison relies on the weekday names produced by ar-AE with a Gregorian calendar.
		return day == "الجمعة" || day == "السبت";
	}

	public static string GetHijriAndGregorianDateString(DateTime date)
	{
		return " *** " + "الموافق " + DateTimeUtility.ConvertDateCalendar(date, "Gregorian") + " ***  " + "\n" + 
			" " + " *** " + GetDayOfWeek(date) + " " + DateTimeUtility.ConvertDateCalendar(date, "Hijri") + " *** ";
	}

	public static string GetHijriDateString(DateTime date)
	{
		return DateTimeUtility.ConvertDateCalendar(date, "Hijri");
	}
	
	public static string GetGregorianDateString(DateTime date)
	{
		return DateTimeUtility.ConvertDateCalendar(date, "Gregorian");
	}

}
