/*
 * Defines a snapped rectangular block region and converts it to grid bounds.
 */
using UnityEngine;

public class GridRect : MonoBehaviour
{
    public bool active;
    public BlockType type = BlockType.SOLID;
    public int width = 1;
    public int height = 1;

    /// <summary>
    /// Snaps the transform to whole units and returns columns x1..x2 and rows ordered so that y1
    /// &lt;= y2, both shifted up by one. For example, position (3.4, 5.6), width 2 and height 3
    /// give x 3..5 and rows 6 and 3, which are swapped and then shifted to 4..7.
    /// </summary>
    public void GetGridSquares(out int x1, out int x2, out int y1, out int y2)
    {
        x1 = Mathf.RoundToInt(transform.position.x);
        y1 = Mathf.RoundToInt(transform.position.y);

        transform.position = new Vector3(x1, y1);  // mainly for editor, wasn't snapping to exact point

        x2 = x1 + width;
        y2 = y1 - height;

        if (transform.localScale.y < 0)
        {
            y2 = y1 + height;
        }

        if (y1 > y2)
        {
            int tmp = y2; y2 = y1; y1 = tmp;
        }
        y1++;
        y2++;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = LevelGrid.typeColors[(int) type];
        Vector3 size = transform.localScale.y > 0 ? new Vector3(width, -height) : new Vector3(width, height);
        Vector3 center = transform.position + size * 0.5f;
        Gizmos.DrawWireCube(center, size);
    }
}
