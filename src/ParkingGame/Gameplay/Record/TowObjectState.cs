/*
 * Holds the recorder's fixed buffer of tow records, all allocated up front with wheelCount-sized
 * arrays so frames are refilled in place.
 */
using ParkingGame.Gameplay.Record;

namespace ParkingGame.Gameplay.Record
{
	public class TowObjectState : IObjectState
	{
		public TowObjectRecord[] records;

		public TowObjectState (int recordsBufferSize, int wheelCount)
		{
			records = new TowObjectRecord[recordsBufferSize];

			for (int i = 0; i < recordsBufferSize; ++i)
			{
				records[i] = new TowObjectRecord(wheelCount);
			}
		}
	}
}
