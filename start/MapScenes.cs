// Stands in for the map scenes' objects (scenes are not written): when a map scene loads, builds its `Map` from the map's table row.
using UnityEngine;

public static class MapScenes
{
	static GameObject map;
	static TableMap loaded;

	// Called after each frame: the game's current scene names the map that is loaded.
	public static void Update()
	{
		SceneBase scene = TMnSingleton<SceneManager>.Instance.current;
		TableMap table = scene != null ? scene.tblMap : null;
		if (table == loaded)
			return;
		if (map != null)
			Object.DestroyImmediate(map);
		map = null;
		loaded = table;
		if (table == null)
			return;

		// The water to touch (Ground layer) spreads past the map's edge (radius Size round the middle); spawn regions A-D
		// sit in the map's four quarters, half its size out, so what spawns within half the size of them stays inside.
		map = new GameObject("Map");
		GameObject ground = new GameObject("ground");
		ground.layer = Defines.layerGround;
		ground.transform.SetParent(map.transform, false);
		ground.AddComponent<BoxCollider2D>().size = new Vector2(table.Size * 4f, table.Size * 4f);
		GameObject points = new GameObject("region_points");
		points.transform.SetParent(map.transform, false);
		float d = table.Size * 0.35f;
		for (SpawnRegion r = SpawnRegion.RegionA; r < SpawnRegion.Max; r++)
		{
			GameObject point = new GameObject(r.ToString());
			point.transform.SetParent(points.transform, false);
			int i = r - SpawnRegion.RegionA;
			point.transform.position = new Vector3(i % 2 == 0 ? -d : d, i < 2 ? d : -d, 0f);
		}
	}
}
