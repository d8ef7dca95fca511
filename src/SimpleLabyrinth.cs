/*
 * Generates a maze by growing walls inward from a solid border. The constructor picks an entrance
 * on one edge and calls Generate. Generate then keeps turning a random candidate cell into wall
 * until no candidates are left. mPossibleList and mPossibleMap together form an indexed set. The
 * set lets a random pick, an add and a remove each happen without a search. IsPossibleField
 * decides whether a cell is a candidate, and only cells next to a new wall are checked again.
 * createLabString draws the result as text, one row per line.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

public class SimpleLabyrinth : MazeBase
{
	private bool UseEntrance = true;
	
	private List<int> mPossibleList;
	private Dictionary<int, int> mPossibleMap;
	
	private Vector2i[] mNeighbourOffsets;

	public SimpleLabyrinth (int width, int height, int seed, bool hasEntrance) : base (width, height, seed, hasEntrance)
	{
		mPossibleMap = new Dictionary<int, int>();
		mPossibleList = new List<int>();
		
		
		
		// Sides 1 and 3 put the entrance on row 0 or row height-1, and sides 0 and 2 put it on
		// column 0 or column width-1. The other coordinate is kept in 1..size-2, so the entrance
		// never sits in a corner.
		int randomEntranceSide = random.nextInt(4);
		if (randomEntranceSide % 2 == 1)
		{
			mEntranceX = random.nextInt(width-2)+1;
			mEntranceY = (randomEntranceSide/2) * (height-1);
		}
		else
		{
			mEntranceY = random.nextInt(height-2)+1;
			mEntranceX = (randomEntranceSide/2) * (width-1);
		}
		
		
		
		
		
		Generate();
	}
	
	private bool AddPosIDX (int posidx)
	{
		// Rejects duplicates, so each position appears only once in the list.
		if (mPossibleMap.ContainsKey(posidx))
		{
			return false;
		}
		
		int idx = mPossibleList.Count;
		mPossibleList.Add(posidx);
		
		// The map holds each position's index in the list, so it can be removed without a search.
		mPossibleMap[posidx] = idx;
		
		
		return true;
	}
	
	private bool RemovePosIDX (int posidx)
	{
		if (mPossibleMap.ContainsKey(posidx))
		{
			// Swap-remove: the last entry moves into the freed slot and its map index is updated.
			// For example, removing 7 from [7,9,4] gives [4,9] with 4 mapped to 0. When the
			// removed entry is itself last, it briefly maps to itself and is then removed.
			int lastID = mPossibleList.Count-1;
			int idx = mPossibleMap[posidx];
			
			mPossibleList[idx] = mPossibleList[lastID];
			mPossibleMap[mPossibleList[idx]] = idx;
			mPossibleMap.Remove(posidx);
			
			mPossibleList.RemoveAt(lastID);
			
			
			return true;
		}
		
		return false;
	}
	
	private void Generate ()
	{
		// The order is -x, +y, +x, -y, so opposite neighbours differ by 2 in index;
		// IsPossibleField relies on this.
		mNeighbourOffsets = new Vector2i[4];
		
		mNeighbourOffsets[0].Set(-1, 0);
		mNeighbourOffsets[1].Set(0, 1);
		mNeighbourOffsets[2].Set(1, 0);
		mNeighbourOffsets[3].Set(0, -1);
		
		for (int x = 0; x < mWidth; x++)
		{
			SetField(x, 0, true);
			SetField(x, mHeight-1, true);
		}
		
		for (int y = 0; y < mHeight; y++)
		{
			SetField(0, y, true);
			SetField(mWidth-1, y, true);
		}
		
		
		// The entrance is opened after the border is drawn. IsPossibleField never picks border
		// cells, so it stays open.
		SetField(mEntranceX, mEntranceY, false);
		
		UpdateLeftFields();
		
		while (mPossibleList.Count > 0)
		{
			int idx = random.nextInt(mPossibleList.Count);
			int posID = mPossibleList[idx];
			// IsPossibleField reads only a 3x3 area, so the new wall can change candidacy only in
			// the 3x3 around it. The chosen cell is now a wall and gets removed, so the loop ends.
			mField[posID] = true;
			int posX = posID % mWidth;
			int posY = posID / mWidth;
			UpdateFieldsAround(posX, posY);
		}
	}
	
	
	public string createLabString ()
	{
		string result = string.Empty;
		
		for (int y = 0; y < mHeight; y++)
		{
			for (int x = 0; x < mWidth; x++)
			{
				// Walls show as X and open cells as spaces, with row 0 on the first line.
				if (GetField(x, y))
				{
					result += "X";
				}
				else
				{
					result += " ";
				}
			}
			result += "\n";
		}
		
		return result;
	}
	
	
	private void UpdateLeftFields ()
	{
		mPossibleList.Clear();
		mPossibleMap.Clear();
		
		for (int x = 1; x < mWidth-1; x++)
		{
			for (int y = 1; y < mHeight-1; y++)
			{
				if (IsPossibleField(x, y))
				{
					AddPosIDX(x + y * mWidth);
				}
			}
		}
	}
	
	private void UpdateFieldsAround (int x, int y)
	{
		for (int dx = -1 ; dx <= 1; dx++)
		{
			for (int dy = -1 ; dy <= 1; dy++)
			{
				int tx = x + dx;
				int ty = y + dy;
				int posID = tx + ty *mWidth;
				if (IsPossibleField(tx, ty))
				{
					AddPosIDX(posID);
				}
				else
				{
					RemovePosIDX(posID);
				}
			}
		}
	}
	
	
	/// <summary>
	/// A cell is a candidate only if it is open, not on the border, and has one or two wall
	/// neighbours. Cells with no wall neighbours are never picked, so every new wall joins an
	/// existing one.
	/// </summary>
	private bool IsPossibleField (int x, int y)
	{
		bool borderX = (x == 0 || x == mWidth-1);
		if (borderX)
		{
			return false;
		}


		bool borderY = (y == 0 || y == mHeight-1);
		if (borderY)
		{
			return false;
		}
		
		if (GetField(x, y))
		{
			return false;
		}
		
		int hitID = 0;
		int secondHitID = 0;
		int hitCount = 0;
		for (int i = 0; i < mNeighbourOffsets.Length; i++)
		{
			if (GetField(x + mNeighbourOffsets[i].x, y + mNeighbourOffsets[i].y))
			{
				if (hitCount == 0)
				{
					hitID = i;
				}
				
				if (hitCount == 1)
				{
					secondHitID = i;
				}
				hitCount ++;
			}
		}
		
		if (hitCount == 2)
		{
			int d = secondHitID - hitID;
			// Two opposite walls would close a corridor through the cell, so that case is refused.
			if (d == 2)
			{
				return false;
			}
			
			// These checks cover the three diagonals other than the one between the two walls. For
			// walls at -x and +y, they check (-1,-1), (1,1) and (1,-1).
			int tx = mNeighbourOffsets[hitID].x - mNeighbourOffsets[secondHitID].x;
			int ty = mNeighbourOffsets[hitID].y - mNeighbourOffsets[secondHitID].y;
			if (GetField(x + tx, y + ty))
			{
				return false;
			}
			
			tx = -mNeighbourOffsets[hitID].x + mNeighbourOffsets[secondHitID].x;
			ty = -mNeighbourOffsets[hitID].y + mNeighbourOffsets[secondHitID].y;
			if (GetField(x + tx, y + ty))
			{
				return false;
			}
			
			tx = -mNeighbourOffsets[hitID].x - mNeighbourOffsets[secondHitID].x;
			ty = -mNeighbourOffsets[hitID].y - mNeighbourOffsets[secondHitID].y;
			if (GetField(x + tx, y + ty))
			{
				return false;
			}

			return true;
		}
		
		if (hitCount == 1)
		{
			// Checks the two diagonals on the far side from the single wall. For a wall at -x, it
			// checks (1,1) and (1,-1).
			int tx = -mNeighbourOffsets[hitID].x;
			int ty = -mNeighbourOffsets[hitID].y;


			
			int tx2 = ty;
			int ty2 = tx;
			if (GetField(x + tx + tx2, y + ty + ty2))
			{
				return false;
			}
			if (GetField(x + tx - tx2, y + ty - ty2))
			{
				return false;
			}
			
			return true;
		}
		
		
		return false;
	}

}
