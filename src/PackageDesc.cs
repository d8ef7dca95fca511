/*
 * Describes one level package as a list of pages, each holding 4×4 = 16 levels that share a board
 * size and colour. A level id maps to its page by integer division by 16, the level count is pages
 * × 16, and each level's seed is the internal name's hash plus the level id.
 */
using UnityEngine;
using System.Collections.Generic;

public class PackageDesc
{
	public int id; // running number from 0 to n-1
	public string name; // name shown in title
	public string internalname; // name which will be used to generate the level
	public string desc; // description on the package overview
	
	public struct Page
	{
		public int width;
		public int height;
		public Color color;
	}
	public List<Page> pages = new List<Page>();
	
	public PackageDesc (int _id, string _name, string _desc, string _internalname)
	{
		id = _id;
		name = _name;
		desc = _desc;
		internalname = _internalname;
	}
	
	public void AddPage(int w, int h, float r, float g, float b)
	{
		Page a;
		a.width = w;
		a.height = h;
		a.color = new Color(r,g,b);
		pages.Add(a);
	}
	
	public int GetLevelWidth(int levelid)
	{
		// Level 20 falls on page 1 (20 / 16); an id at or beyond GetLevelCount indexes past the
		// page list, which throws.
		int pageid = levelid / (GetPageRows() * GetPageColumns());
		return pages[pageid].width;
	}
	public int GetLevelHeight(int levelid)
	{
		int pageid = levelid / (GetPageRows() * GetPageColumns());
		return pages[pageid].height;
	}
	public Color GetLevelColor(int levelid)
	{
		int pageid = levelid / (GetPageRows() * GetPageColumns());
		return pages[pageid].color;
	}
	
	public int GetLevelSeed(int id)
	{
		// Consecutive ids give consecutive seeds; the sum wraps on overflow in the default
		// unchecked context.
		return internalname.GetHashCode() + id;
	}
	
	public int GetLevelCount()
	{
		return pages.Count * GetPageRows() * GetPageColumns();
	}
	
	public int GetPageRows()
	{
		return 4;
	}
	
	public int GetPageColumns()
	{
		return 4;
	}
}
