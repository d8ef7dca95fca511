/*
 * Static game-wide catalogue and progress store. The static constructor fills seven board sizes
 * and two level packages, and CurrentPackage, CurrentSizeID and CurrentLevel hold the player's
 * selection. The key helpers build PlayerPrefs keys from a size's dimensions, which record
 * finished levels, a finished count for each size and the last level started. GetLevelColor
 * derives a colour for each level from the current size's base hue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PrettyMazeGlobal {
	
	/// <summary>
	/// Board height is the width times this ratio, truncated, e.g. 6 gives 8 (8.4) and 13 gives 18
	/// (18.2).
	/// </summary>
	private const float WHRatio = 1.40f;
	public static int CurrentPackage;
	public static int CurrentSizeID;
	public static int CurrentLevel;
	
	public class SizeDesc
	{
		public string Name;
		public Vector2i Size;
		public UnityEngine.Color SColor;
	}
	
	public static List<PackageDesc> Packages;
	public static List<SizeDesc> Sizes;
	
	static PrettyMazeGlobal()
	{
		Sizes = new List<SizeDesc>();
		AddSize("Tiny",6, new Color(0,1,0));
		AddSize("Small",8,new Color(0,0.7f,0.3f));
		AddSize("Medium",10,new Color(0f,0.5f,0.5f));
		AddSize("Big",13, new Color(0,0.3f,0.9f));
		AddSize("Bigger",18, new Color(0.8f,0.3f,0.7f));
		AddSize("Huge",24,new Color(1,0.4f,0.4f));
		AddSize("Gigantic",30,new Color(1,1,1));
		
		Packages = new List<PackageDesc>();
		
		
		
		// Each package id is its index in Packages.
		PackageDesc pd = new PackageDesc(Packages.Count, "Easy Mazes","7x7 to 10x10","easy_pack");
		pd.AddPage(7, 7, 0.3f, 0.3f, 0.8f);
		pd.AddPage(8, 8, 0.3f, 0.7f, 0.3f);
		pd.AddPage(9, 9, 0.5f, 0.5f, 0.0f);
		Packages.Add(pd);
		
		pd = new PackageDesc(Packages.Count, "Medium Mazes","13x13 to 15x15","medium_pack");
		pd.AddPage(13, 13, 0.8f, 0.0f, 0.0f);
		pd.AddPage(14, 14, 1.0f, 0.7f, 0.7f);
		pd.AddPage(15, 15, 0.9f, 0.9f, 0.5f);
		Packages.Add(pd);
	}
	private static void AddSize(string name, int s , Color c)
	{
		SizeDesc sd = new SizeDesc();
		sd.Name = name;
		sd.Size = new Vector2i(s, (int)(s * WHRatio));
		Sizes.Add(sd);
		sd.SColor = c;
	}
	
	public static UnityEngine.Color GetLevelColor(int levelid)
	{
		// color schema for each level
		// each board size has a different start color
		
		float baseh = HSBColor.FromColor(Sizes[CurrentSizeID].SColor).h;
		
		// The hue advances by levelid × π × 0.02 / (2 + size id) and wraps at 1, e.g. with size 0,
		// level 10 adds about 0.314; saturation climbs slowly from 0.5 and bounces, brightness
		// grows by about 0.00314 per level and wraps, and the final ranges are 0.4–1 for
		// saturation and 0.7–1 for brightness.
		float roundoffset = 0.02f/ (2 + CurrentSizeID);
		
		// first progression around the color circle
		float h = (baseh + levelid * Mathf.PI * roundoffset) % 1.0f;
		
		// then saturation, ping pong back
		float s = Mathf.PingPong(0.5f + levelid*Mathf.PI * 0.0001f, 1);
		
		// then brightness
		float b = (levelid * Mathf.PI*0.001f) % 1.0f;
		
		HSBColor hsvcol = new HSBColor(h, 0.4f + 0.6f * s, 0.7f + 0.3f*b);
		
		return HSBColor.ToColor(hsvcol);
	}
	
	public static string GetCurrentLevelTrackingString()
	{
		SizeDesc size = Sizes[CurrentSizeID];
		// The level number is 1-based, e.g. level index 0 at size "Tiny" gives "Level_Tiny_1".
		string level = "Level_" + size.Name + "_" + (CurrentLevel+1);
		return level;
	}
	
	private static string GetLevelSizeKey(int id)
	{
		// Keys depend on the size's dimensions, not on its list index, e.g. "S6x8".
		return "S" + Sizes[id].Size.x + "x" + Sizes[id].Size.y;
	}
	
	private static string GetLevelDoneKey(int sizeid, int level)
	{
		return GetLevelSizeKey(sizeid) + ":" + level;
	}
	
	private static string GetLevelTotalDoneKey(int sizeid)
	{
		return GetLevelSizeKey(sizeid) + ":" + "Total";
	}
	
	private static string GetLastLevelStartedKey(int sizeid)
	{
		return GetLevelSizeKey(sizeid) + ":" + "LastLevel";
	}
	
	// done status
	
	public static void SetLevelSizeDone(int sizeid, int level)
	{
		string s = GetLevelDoneKey(sizeid, level);
		// The total only rises on a level's first completion, so replaying a finished level does
		// not count twice.
		if (PlayerPrefs.GetInt(s,0) == 0)
		{	
			PlayerPrefs.SetInt(s, 1);
			
			// increase total done
			string totalkey = GetLevelTotalDoneKey(sizeid);
			int numdone = PlayerPrefs.GetInt(totalkey, 0);
			numdone++;
			PlayerPrefs.SetInt(totalkey, numdone);
		}
	}
	
	public static bool GetIsLevelSizeDone(int sizeid, int level)
	{
		string s = GetLevelDoneKey(sizeid, level);
		// Only a stored value of exactly 1 counts as done.
		return PlayerPrefs.GetInt(s, 0) == 1;
	}
	
	public static int GetTotalLevelDone(int sizeid)
	{
		string s = GetLevelTotalDoneKey(sizeid);
		int done = PlayerPrefs.GetInt(s, 0);
		return done;
	}
	
	public static void SetLastLevelPlayedForSize(int sizeid, int levelid)
	{
		PlayerPrefs.SetInt(GetLastLevelStartedKey(sizeid), levelid);
	}
	
	public static int GetLastLevelPlayedForSize(int sizeid)
	{
		return PlayerPrefs.GetInt(GetLastLevelStartedKey(sizeid), 0);
	}
}
