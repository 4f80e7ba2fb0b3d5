/*
 * Keeps a fixed ten-entry high score table in descending order, inserts new scores in place, and
 * reads and writes it as ten description and score pairs.
 */
using UnityEngine;

public class Leaderboard
{
	public const int MAX_RECORDS = 10;

	public struct Record 
	{
		public string description;
		public ulong score;
	}

	public Record[] records;

	public Leaderboard()
	{
		records = new Record[MAX_RECORDS];

		for (int i = 0; i < Leaderboard.MAX_RECORDS; i++)
		{
			records[i] = new Record();
			records[i].description = "AAA";
			// Defaults descend from 10000 for the first entry to 1000 for the last.
			records[i].score = 1000 * ((ulong)(Leaderboard.MAX_RECORDS - i));
		}
	}

	public void Add(string _desc, ulong _score)
	{
		Debug.Log("Adding score: " + _desc + " score:" + _score);

		// Finds the first entry with a lower score, shifts it and the rest down one (dropping the
		// last), and writes the new score there. A tie goes below the existing equal score; a
		// score no higher than the last entry is not stored.
		for (int i = 0; i < Leaderboard.MAX_RECORDS; i++)
		{
			//let's see if we got anything better before just adding it to the bottom.
			if (records[i].score < _score)
			{
				//move down all leaders above it
				for (int j = Leaderboard.MAX_RECORDS - 1; j >= (i + 1); j--)
				{
					records[j].score = records[j - 1].score;
					records[j].description = records[j - 1].description;
				}

				//then setup the new score
				records[i].score = _score;
				records[i].description = _desc;

				break;
			}
		}
	}

	public void Save( System.IO.BinaryWriter writer )
	{
		for (int i = 0; i < Leaderboard.MAX_RECORDS; i++)
		{
			writer.Write(records[i].description);
			writer.Write(records[i].score);
		}
	}

	/// <summary>
	/// Reads in the order Save writes, overwriting the records array the constructor allocated.
	/// </summary>
	public void Load( System.IO.BinaryReader reader, int saveVer )
	{
		for (int i = 0; i < Leaderboard.MAX_RECORDS; i++)
		{
			records[i].description = reader.ReadString();
			records[i].score = reader.ReadUInt64();
		}
	}
}
