/*
 * Best-first search over maze cells. AddKnot scores each candidate Knot with SetMinimizeValue for
 * the current mode and inserts it into a singly linked list kept in ascending score order, and
 * PopBestLeave takes the lowest. Used records every cell CheckAllowed has accepted, so a cell
 * enters a search at most once. Each public search resets the mode, Used and the list, so one
 * instance runs one search at a time. FindPath and GetMinDist head for a target with a Manhattan
 * heuristic, GetFarthestAway floods outward, and GetRandomTarget and GetEscapePath exhaust the
 * area within a length limit and keep the lowest-scoring Knot, whose parent chain CreatePath turns
 * into cells.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PathFinder
{
	private enum FinderMode
	{
		EscapeMode = 0,
		MinimizeDistance = 1,
		MaximizeDistance = 2,
		MaximizePathLength = 3
	}
	
	public class Knot
	{
		/// <summary>
		/// Link to the next node in the sorted open list.
		/// </summary>
		public Knot nextBestLeave;
		public Knot pathParent;
		public Vector2i pos;
		/// <summary>
		/// Steps from the seed; CreatePath uses it as the list index.
		/// </summary>
		public int currentlength;
		public float minimize;
		/// <summary>
		/// Used only in escape mode, where it holds the negated closest approach to the bad
		/// position seen along the path.
		/// </summary>
		public float extrapenalty;
		/// <summary>
		/// Fraction of a cell charged at a seed and inherited by every descendant.
		/// </summary>
		public float extralength;
	}
	
	Knot currentBestLeave;
	HashSet<Vector2i> Used = new HashSet<Vector2i>();
	Vector2i destination;
	Vector2 preciseBadPosition;
	FinderMode currentMode;
	
	public List<Vector2i> GetRandomTarget(MazeBase l, Vector2i lpos1, Vector2i nextpos, float p, Vector2i ep, int maxlength)
	{
		currentMode = FinderMode.MaximizeDistance;
		Used.Clear();
		currentBestLeave = null;
		destination = ep;
		Knot first = new Knot();
		first.pos = lpos1;
		first.pathParent = null;
		first.extralength = 0;
		// Both the cell behind and the cell ahead are seeded, because a mover between two cells
		// may continue either way.
		if (CheckAllowed(l, first.pos))
			AddKnot(first);
		
		first = new Knot ();
		first.pos = nextpos;
		first.pathParent = null;
		first.extralength = 0;
		if (CheckAllowed(l, first.pos))
			AddKnot (first);
		Knot best1 = PopBestLeave ();
		Knot best = best1;
		while (best != null)
		{
			if (best.currentlength < maxlength)
				RandomAddChildKnots (l, best);
			best = PopBestLeave ();
			// Keeps the lowest score seen; in this mode that favours cells far from ep, e.g.
			// distance 6 and length 4 score -9 + 4 = -5.
			if (best != null && best1.minimize > best.minimize)
				best1 = best;
		}
		return CreatePath (best1);
	}
	
	public List<Vector2i> GetEscapePath(MazeBase l, Vector2i lpos1, Vector2i nextpos, float p, Vector2i ep, Vector2 realpos, int maxlength)
	{
		currentMode = FinderMode.EscapeMode;
		Used.Clear();
		// Marking ep as used before seeding means the search never enters that cell.
		Used.Add(ep);
		currentBestLeave = null;
		destination = ep;
		preciseBadPosition = realpos;
		Knot first = new Knot();
		first.pos = lpos1;
		first.pathParent = null;
		// With p = 0.3, this seed starts at 0.3 and the other at 0.7.
		first.extralength = p;
		if (CheckAllowed(l, first.pos))
			AddKnot(first);
		
		first = new Knot ();
		first.pos = nextpos;
		first.pathParent = null;
		first.extralength = (1 - p);
		if (CheckAllowed(l, first.pos))
			AddKnot (first);
		Knot best1 = PopBestLeave ();
		Knot best = best1;
		while (best != null)
		{
			if (best.currentlength < maxlength)
				RandomAddChildKnots (l, best);
			best = PopBestLeave ();
			if (best != null && best.minimize < best1.minimize)
				best1 = best;
		}
		return CreatePath (best1);
	}
	
	public Vector2i GetFarthestAway(MazeBase l, Vector2i mp)
	{
		// Scoring by length alone gives breadth-first order, so the last cell popped is one of the
		// most steps away; a start on a wall or outside the maze is returned unchanged.
		currentMode = FinderMode.MaximizePathLength;
		Used.Clear();
		currentBestLeave = null;
		Vector2i last = mp;
		Knot first = new Knot();
		first.pos = last;
		first.pathParent = null;
		first.currentlength = 0;
		if (!CheckAllowed(l, first.pos))
			return first.pos;
		AddKnot(first);
		for (Knot best = PopBestLeave(); best != null; best = PopBestLeave())
		{
			AddChildKnots(l, best);
			last = best.pos;
		}
		return last;
	}
	
	public void SetMinimizeValue(Knot k)
	{
		switch(currentMode)
		{
		case FinderMode.MinimizeDistance:
			k.minimize = Mathf.Abs (k.pos.x - destination.x) + 
				Mathf.Abs (k.pos.y - destination.y) +
					k.currentlength + k.extralength;
			break;
		case FinderMode.MaximizeDistance:
			k.minimize = - (Mathf.Abs (k.pos.x - destination.x) + 
				Mathf.Abs (k.pos.y - destination.y)) * 1.5f +
					k.currentlength + k.extralength;
			break;
		case FinderMode.MaximizePathLength:
			k.minimize = k.currentlength;
			break;
		case FinderMode.EscapeMode:
		{
			// The Manhattan distance is taken to the unrounded bad position, e.g. distance 4,
			// closest approach 2, length 5 and extralength 0.3 give -12 - 1 + 5.3 = -7.7, so
			// distant cells on paths that never came near win.
			float dist = Mathf.Abs (k.pos.x - preciseBadPosition.x) + Mathf.Abs (k.pos.y - preciseBadPosition.y);
			if (k.pathParent == null)
				k.extrapenalty = -dist;
			else
				k.extrapenalty = Mathf.Max(k.pathParent.extrapenalty, -dist);
			k.minimize = -dist * 3 + k.extrapenalty * 0.5f + k.extralength + k.currentlength;
			}
			break;
		}
	}
	
	public int GetMinDist(MazeBase l, int x1, int y1, int x2, int y2, int maxdist)
	{
		currentMode = FinderMode.MinimizeDistance;
		Used.Clear();
		currentBestLeave = null;
		destination = new Vector2i(x2, y2);
		Knot first = new Knot();
		first.pos = new Vector2i(x1, y1);
		first.pathParent = null;
		first.currentlength = 0;
		
		if (!CheckAllowed(l, first.pos))
			return maxdist;
		
		AddKnot(first);
		for (Knot best = PopBestLeave(); best != null; best = PopBestLeave())
		{
			// Returns the step count on reaching the target, or maxdist when the start is blocked
			// or the target is not reached within maxdist steps.
			if (best.pos.Equals(destination))
				return best.currentlength;
			if (best.currentlength < maxdist)
			{
				AddKnotIfAllowed(l, best, 1, 0);
				AddKnotIfAllowed(l, best, -1, 0);
				AddKnotIfAllowed(l, best, 0, 1);
				AddKnotIfAllowed(l, best, 0, -1);
			}
		}
		return maxdist;
	}
	
	private void AddChildKnots(MazeBase l, Knot p)
	{
		for (int i = 0; i < 4; i++)
			AddKnotIfAllowed(l, p, Vector2i.Directions[i].x, Vector2i.Directions[i].y);
	}
	
	private void RandomAddChildKnots(MazeBase l, Knot p)
	{
		// needed for maze target, random
		
		int[] src = new int[4];
		for (int i = 0; i < 4; i++)
			src[i] = i;
		
		// Each pass picks one of the i unused indices and moves the last unused one into its slot,
		// so every direction is tried once in random order; because equal scores pop newest first,
		// this order breaks ties.
		for (int i = 4; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i);
			int r = src[j];
			src[j] = src[i - 1];
			AddKnotIfAllowed(l, p, 
				Vector2i.Directions[r].x, 
				Vector2i.Directions[r].y);
		}	
	}
	
	public List<Vector2i> FindPath(MazeBase l, int x1, int y1, int x2, int y2)
	{
		currentMode = FinderMode.MinimizeDistance;
		Used.Clear();
		currentBestLeave = null;
		destination = new Vector2i(x2, y2);
		Knot first = new Knot();
		first.pos = new Vector2i(x1, y1);
		first.pathParent = null;
		first.currentlength = 0;
		
		if (!CheckAllowed(l, first.pos))
			return null;
		
		AddKnot(first);
		for (Knot best = PopBestLeave(); best != null; best = PopBestLeave())
		{
			if (best.pos.Equals(destination))
				return CreatePath(best);
			AddKnotIfAllowed(l, best, 1, 0);
			AddKnotIfAllowed(l, best, -1, 0);
			AddKnotIfAllowed(l, best, 0, 1);
			AddKnotIfAllowed(l, best, 0, -1);
		}
		return null;
	}
	
	
	public List<Vector2i> CreatePath(Knot best)
	{
		// The list is pre-sized to currentlength + 1, then each ancestor is written at its own
		// step count, with the seed at index 0.
		List<Vector2i> l = new List<Vector2i>(best.currentlength + 1);
		
		
		for (int i = 0; i < best.currentlength + 1; i++)
			l.Add(best.pos);
		
		Knot cur = best;
		while (cur != null)
		{
			l[cur.currentlength] = cur.pos;
			cur = cur.pathParent;
		}
		return l;
	}
	
	public bool CheckAllowed(MazeBase l, Vector2i v)
	{
		if (v.x < 0 || v.y < 0 || v.x >= l.GetWidth() || v.y >= l.GetHeight())
			return false;
		if (l.GetField(v.x, v.y))
			return false;
		// HashSet.Add both tests and marks, and returns false for a cell already seen; rejection
		// for walls or bounds does not mark the cell.
		return Used.Add(v);
	}
	
	public Knot PopBestLeave()
	{
		Knot best = currentBestLeave;
		if (best == null)
			currentBestLeave = null;
		else
		{
			currentBestLeave = best.nextBestLeave;
			// Detaching the popped node keeps its link from reaching nodes still in the list.
			best.nextBestLeave = null;
		}
		return best;
	}
	
	public void AddKnotIfAllowed(MazeBase l, Knot p, int dx, int dy)
	{
		Vector2i next = new Vector2i(p.pos.x + dx, p.pos.y + dy);
		if (!CheckAllowed(l, next))
			return;
		Knot newp = new Knot();
		newp.pos = next;
		newp.pathParent = p;
		newp.currentlength = p.currentlength + 1;
		newp.extralength = p.extralength;
		AddKnot(newp);
	}
	
	public void AddKnot(Knot k)
	{
		// The score must exist before insertion because the list is ordered by it.
		SetMinimizeValue(k);
		Knot pBestLeave = currentBestLeave;
		if (pBestLeave == null)
		{
			currentBestLeave = k;
			k.nextBestLeave = null;
		}
		else if (pBestLeave.minimize >= k.minimize)
		{
			k.nextBestLeave = currentBestLeave;
			currentBestLeave = k;
		}
		else
		{
			Knot last = currentBestLeave;
			while (true)
			{
				Knot nb = last.nextBestLeave;
				if (nb == null || nb.minimize >= k.minimize)
				{
					k.nextBestLeave = last.nextBestLeave;
					last.nextBestLeave = k;
					break;
				}
				else
					last = last.nextBestLeave;
			}
		}
	}
	
	static void print(object msg)
	{
		MonoBehaviour.print(msg);
	}
}
