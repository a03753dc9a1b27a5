/*
 * Fixed-capacity set of ints without duplicates, kept in the first count slots of an array; AddId
 * skips ids already present and drops new ones once the array is full.
 */
namespace CardGameSystem
{
	public class IntList {

		public IntList( int capacity )
		{
			this.capacity = capacity;
			this.list = new int[ capacity ];
		}
		public void Clear()
		{
			count = 0;
		}

		public bool HasId( int id )
		{
			for( int i = 0; i < count; i++ )
			{
				if( list[i] == id ) return true;
			}
			return false;
		}

		public void AddId( int id )
		{
			if( HasId( id ) == false ) {
				if(count < capacity) list[count++] = id;
			}
		}
		public void DelId( int id )
		{
			for( int i = 0; i < count; i++ )
			{
				if( list[i] == id ) {
					// Moves the last element into the freed slot, so removal does not keep order.
					list[i] = list[--count];
				}
			}
		}

		// share PoolIdList
		int capacity;
		int count;
		int[] list;
		
		public int[] Ids {
			get {
				// Returns a copy of only the live entries.
				var result = new int[count];
				for( int i = 0; i < count; i++ ) {
					result[i] = list[i];
				}
				return result;
			}
		}
	}
}
