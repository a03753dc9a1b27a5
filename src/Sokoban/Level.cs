/*
 * Reads a level from a binary text-asset resource. The data is four Int32 header values (version,
 * width, height, direction), then width × height Int32 cells row by row, stored at x + y * SizeX;
 * a 3×2 map reads six cells.
 */
using UnityEngine;

using System.IO;

namespace Sokoban
{
	public class Level
	{
		
		public int Version;
		public int SizeX;
		public int SizeY;
		public int Direction;
		public int[] Map;

		public void LoadLevel (string fileName)
		{
			TextAsset levelData = Resources.Load (fileName) as TextAsset;
		
			using (Stream stream = new MemoryStream(levelData.bytes))
			using (BinaryReader reader = new BinaryReader(stream))
			{
				this.Version = reader.ReadInt32();
				this.SizeX = reader.ReadInt32();
				this.SizeY = reader.ReadInt32();
				this.Direction = reader.ReadInt32();
				this.Map = new int[SizeX * SizeY];
				for (int y=0;y<SizeY;y++) {
					for (int x=0;x<SizeX;x++) {
						Map[x+y*SizeX] = reader.ReadInt32();
					}
				}
			}
			Resources.UnloadAsset (levelData);
		}
	}
		
}
