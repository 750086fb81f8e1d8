/*
 * Builds the file names, server URLs and local file URIs for the page images, all from one
 * three-digit naming scheme.
 */
using UnityEngine;
using System;
using System.IO;

public static class QuranImagesUtility
{
	public static string quranPageImagesBaseURL =  "http://storage.example/strg/quran_pages/width_1024_optimized/";

	/// <summary>
	/// Pads the number to three digits: 7 gives page007.png, 45 gives page045.png and 120 gives
	/// page120.png.
	/// </summary>
	public static string GetQuranPagePreviewFileName( int pageNumber) {
		string previewName = "page";
		
		if(pageNumber < 100) {
			previewName +="0";
		}
		
		if(pageNumber <10) {
			previewName +="0";
		}
		
		previewName += Convert.ToString(pageNumber);
		
		return previewName+".png";
	}

	public static int GetQuranPageNumberFromURL(string url)
	{
		// Reads the three digits just before .png, so a URL ending in page045.png gives 45; the
		// URL must end in that naming scheme.
		return Convert.ToInt32(url.Substring(url.Length-7,3));
	}

	public static string GetLocalPathForQuranPageImage(int pageNumber) {
		string path = GetQuranImagesDirectoryPath()+"/"+GetQuranPagePreviewFileName(pageNumber);
		// A plain path is turned into a file URI, and a path that is already a URL is left as it
		// is.
		if(!path.Contains("://")) {
			path = "file://"+path;
		}
		return path;
	}

	public static string GetQuranImagesDirectoryPath() {
		return Application.streamingAssetsPath+"/quran_images";
	}

	public static string GetURLForQuranPageImage(int pageNumber) {
		return quranPageImagesBaseURL + GetQuranPagePreviewFileName(pageNumber);
	}
	
	public static void CreateMissingDirectoriesForQuranImages() {

		if(!Directory.Exists(GetQuranImagesDirectoryPath()))
		{
			Directory.CreateDirectory(GetQuranImagesDirectoryPath());
		}
	}

}
