/*
 * Lays pooled tile objects over an orthographic camera view as a row or a grid and scrolls them,
 * moving each tile that leaves one side across by the total tiled width. InitLayer cycles through
 * tileEntities in order, placing tiles along X (filling Y first when tileY is set) and summing the
 * covered width into screenTilingSizes; UpdateLayer uses that width and the currentTile InitLayer
 * leaves behind.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityToolbag;

[System.Serializable]
public struct TileBackgroundEntityConfig
{
	public GameObject tile;
	public float yPos; // Direct value for freeform positioning based off origin leftmost object
	/// <summary>
	/// Half-size of the tile, so each step along an axis is twice this.
	/// </summary>
	public Vector2 tileExtent;

	public TileBackgroundEntityConfig(GameObject tile, float yPos, Vector2 tileExtent)
	{
		this.tile = tile;
		this.yPos = yPos;
		this.tileExtent = tileExtent;
	}
}

public class TileBackgroundLayer : BackgroundLayerBase {

	private int currentTile;
	private Bounds cameraBounds;
	/// <summary>
	/// Total row width, used as the wrap distance.
	/// </summary>
	private Vector2 screenTilingSizes;
	private int tilesX;
	private int tilesY;

	public List<GameObject> tiles = new List<GameObject>();
	public float speed = -10.0f;	
	public int cameraBoundsAdjust;
	public bool tileX = true;
	public bool tileY = false;
	[SortingLayer]
	public int sortingLayer;
	public int sortingOrder = 0;
	public int tileSpacing;
	public bool flipY;

	public TileBackgroundEntityConfig[] tileEntities;


	public override void UpdateLayer(Camera camera, float deltaTime)
	{
		if (tileEntities.Length == 0)
		{
			return;
		}
		for (int i = tiles.Count - 1; i > -1; i--)
		{
			tiles[i].transform.Translate(new Vector3(speed * deltaTime, 0f, 0f));
			// Uses the extent of currentTile for every tile; tiles are tested against the left
			// bound when scrolling left and the right bound when scrolling right.
			if ((speed < 0f && tiles[i].transform.position.x + cameraBoundsAdjust + tileEntities[currentTile].tileExtent.x < cameraBounds.min.x) || (speed > 0f && tiles[i].transform.position.x - tileEntities[currentTile].tileExtent.x > cameraBounds.max.x))
			{
				// Sign(-speed) moves a tile scrolling left forward by the whole row width; e.g. a
				// row 40 wide moves a leftmost tile 40 to the right.
				tiles[i].transform.Translate(new Vector3(Mathf.Sign(-speed) * screenTilingSizes.x, 0f, 0f));
			}
		}
	}


	public override void InitLayer(Camera camera)
	{
		if (tileEntities.Length == 0)
		{
			return;
		}
		cameraBounds = camera.OrthographicBounds(5);
		screenTilingSizes = new Vector2(); // Tile sizes along axes making up entire screen
		ClearTiles();
		tilesX = (tileX) ? 0 : 1;
		tilesY = (tileY) ? 0 : 1;
		// On a non-tiled axis the start is 0, so yPos acts as an absolute position.
		float startingX = (tileX) ? cameraBounds.min.x : 0;
		float startingY = (tileY) ? cameraBounds.min.y : 0;
		bool doneTiling = false;
		do
		{
			if (!tileY && !tileX) // Don't tile either axes, just spawn once. Everything thereafter relies on knowing the tile size.
			{
				doneTiling = true;
			}
			// Advances before placing, so a fresh layer with several entries starts at entry 1.
			currentTile = (currentTile + 1) % tileEntities.Length;
			if (flipY)
            {
				// Sets flipY on the source object, so it carries over to instances created from
				// it.
				tileEntities[currentTile].tile.GetComponent<SpriteRenderer>().flipY = true;
			}
            else
            {
				tileEntities[currentTile].tile.GetComponent<SpriteRenderer>().flipY = false;
			}
			tiles.Add(IxnenexPoolManager.Create(tileEntities[currentTile].tile, new Vector3(startingX, startingY + tileEntities[currentTile].yPos, 0), Quaternion.identity));
			if (tileY) // y should go from bottom to top first.
			{
				// Each column fills bottom to top before X moves to the next column.
				startingY += (tileEntities[currentTile].tileExtent.y * 2);
				if (startingY > cameraBounds.max.y)
				{
					if (tileX)
					{
						if (startingX > cameraBounds.max.x)
						{
							doneTiling = true;
						}
						startingX += (tileEntities[currentTile].tileExtent.x * 2);
						startingY = cameraBounds.min.y;
						screenTilingSizes.x += (tileEntities[currentTile].tileExtent.x * 2);
						screenTilingSizes.y += (startingY - cameraBounds.min.y);
					}
					else
					{
						doneTiling = true;
					}
				}
			}
			else if (tileX)
			{
				screenTilingSizes.x += (tileEntities[currentTile].tileExtent.x * 2) + tileSpacing;
				int tileCount = tileEntities.Length;
				if (tileCount == 1)
				{
					startingX += (tileEntities[currentTile].tileExtent.x * 2);
				} 
				else if(tileCount > 1)
				{
					// Steps by this half-width plus the next entry's, so unequal tiles touch; e.g.
					// extents 10 and 15 step 25, plus tileSpacing.
					startingX += (currentTile == tileCount - 1) ? 
						tileEntities[currentTile].tileExtent.x + tileEntities[0].tileExtent.x : 
						tileEntities[currentTile].tileExtent.x + tileEntities[currentTile + 1].tileExtent.x;
					startingX += tileSpacing;
				}
				// Stops once the next start, less twice cameraBoundsAdjust and a half-width, lies
				// past the right edge.
				if (startingX - (cameraBoundsAdjust * 2) - tileEntities[currentTile].tileExtent.x > cameraBounds.max.x)
				{
					doneTiling = true;
				}
			}
		}
		while (!doneTiling);
	}

	private void OnDestroy()
	{
	}

	private void ClearTiles()
	{

	}
}
