/*
 * Converts between world positions and integer map cells of 1.44 world units, centred using the
 * Width and Height from DataMapConfig. It also holds a lookup of map item transforms keyed by
 * world position.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MapManager
{
    public static Vector2 ToMapPos(Vector3 pos)
    {
        var bs = DataMapConfig.Instance.Bu();
        int x = Mathf.CeilToInt((float)(pos.x + bs.x * 0.72) * 100f / 144.0f) + (DataMapConfig.Instance.Width() / 2);
        int y = Mathf.CeilToInt((float)(pos.y + bs.y * 0.72) * 100f / 144.0f) + (DataMapConfig.Instance.Height() / 2);
        return new Vector2(x, y);
    }

    public static Vector3 ToWorldPos(Vector2 pos)
    {
        // Example: Width 10 and cell x 5 give 7.2 − 7.2 − 0.72 = −0.72.
        float x = (float)(pos.x * 1.44 - 0.72 * DataMapConfig.Instance.Width() - 0.72);
        float y = (float)(pos.y * 1.44 - 0.72 * DataMapConfig.Instance.Height() - 0.72);

        return new Vector3(x, y);
    }

    /// <summary>
    /// Angle for a one-cell move: 0 for rising y, 180 for falling y, 270 for rising x and 90 for
    /// falling x. Equal points give 180 and diagonal moves give 0.
    /// </summary>
    public static int FootDirect(Vector2 last, Vector2 now)
    {
        if (last.x == now.x)
        {
            return last.y < now.y ? 0 : 180;
        }
        if (last.y == now.y)
        {
            return last.x < now.x ? 270 : 90;
        }
        return 0;
    }

    public static Dictionary<Vector3, Transform> MapItems = new Dictionary<Vector3, Transform>();
}
