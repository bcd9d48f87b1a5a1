using UnityEngine;

// Sprites for solid tiles, picked by which neighbours are solid and turned to fit (rot, degrees).
// Each sprite is drawn for its base case: end with its neighbour below, straight with neighbours
// above and below, corner with neighbours below and right, edge with its open side on top.
public class TileSet : MonoBehaviour
{
	public Material overrideMat;

	public Sprite single;
	public Sprite end;
	public Sprite straight;
	public Sprite corner;
	public Sprite edge;
	public Sprite center;

	public Sprite GetSprite(bool above, bool left, bool right, bool below, ref float rot)
	{
		int count = (above ? 1 : 0) + (left ? 1 : 0) + (right ? 1 : 0) + (below ? 1 : 0);
		rot = 0;

		// Turning 90 degrees counter-clockwise takes below to right, right to above, above to left.
		switch (count)
		{
			case 1:
				rot = right ? 90 : above ? 180 : left ? 270 : 0;
				return end;
			case 2:
				if (above == below)
				{
					rot = left ? 90 : 0;
					return straight;
				}
				rot = (below && right) ? 0 : (right && above) ? 90 : (above && left) ? 180 : 270;
				return corner;
			case 3:
				rot = !above ? 0 : !left ? 90 : !below ? 180 : 270;
				return edge;
			case 4:
				return center;
		}
		return single;
	}
}
