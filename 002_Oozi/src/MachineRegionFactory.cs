/*
 * Wraps a region in the machine for its type; only SpawnRegion and GroundRegion have one, and
 * other types return null.
 */
using Oozi.Model;


namespace Oozi
{
	public class MachineRegionFactory
	{
		public static MachineRegion create(Region region)
		{
			switch(region.type)
			{
				case RegionType.SpawnRegion:
					return new MachineRegionSpawnRegion(region);
				case RegionType.GroundRegion:
					return new MachineRegionGroundRegion(region);
			}

			return null;
		}
	}
}
