/*
 * Extension helpers that place an OctreeItem relative to an origin point.
 */
using UnityEngine;

public static class OctreeItemExtension 
{
	public static bool TouchesAxis(this OctreeItem item, Vector3 origin)
	{
		if(item.GetSize() == 0)
			return false;

		var lPosition = item.GetPosition();
		
		// Returns true when the distance on any single axis is within the item's size; an item
		// with zero size never touches.
		return (origin.x - lPosition.x).abs() <= item.GetSize() ||
			(origin.y - lPosition.y).abs() <= item.GetSize() ||
			(origin.z - lPosition.z).abs() <= item.GetSize();
	}
	
	public static int DetermineOctant(this OctreeItem item, Vector3 origin) // search 8 regions
	{
		var lPosition = item.GetPosition() - origin;
		
		// Packs the signs of x, y and z into bits 2, 1 and 0. An item at +x, -y, +z gives 4|0|1 =
		// 5, and a coordinate equal to the origin counts as the negative side.
		return 
			(lPosition.x > 0 ? 1 : 0) << 2 |
			(lPosition.y > 0 ? 1 : 0) << 1 |
			(lPosition.z > 0 ? 1 : 0);
	}
}
