/*
 * Scrolls randomly chosen decorative sprites across an orthographic camera view. InitLayer sizes a
 * fixed slot array, sums weights and optionally prewarms one sprite; UpdateLayer does nothing
 * until then, and afterwards spawns on a timer (sometimes as a side-by-side pair), moves every
 * sprite and returns those past the left edge to the pool. SpawnObject fills free slots from
 * currentFreeSpot, and GetSpriteIndex makes the weighted pick.
 */
using UnityEngine;
using UnityToolbag;

[System.Serializable]
public struct SpriteBackgroundEntityConfig
{
	public Sprite sprite;
	/// <summary>
	/// Relative pick weight; e.g. weights 1 and 3 give shares of 25% and 75%.
	/// </summary>
	public int weight;
	public float yPos; // Direct value for freeform positioning based off origin leftmost object

	public SpriteBackgroundEntityConfig(Sprite sprite, int weight, float yPos)
	{
		this.sprite = sprite;
		this.weight = weight;
		this.yPos = yPos;
	}
}

public class SpriteBackgroundLayer : BackgroundLayerBase {

	private SpriteRenderer[] sprites;
	private int currentSprites;
	/// <summary>
	/// Slot where the next free-slot search starts; a slot just freed is reused first.
	/// </summary>
	private int currentFreeSpot;
	/// <summary>
	/// Grows by 0.33 per single spawn, drops to 0 after a successful pair and to 1 after a failed
	/// one; e.g. from 0, the fourth single spawn leaves 1.32, so the next tick always attempts a
	/// pair.
	/// </summary>
	private float pairChance;
	private Bounds cameraBounds;
	private float timer;
	private int lastUsedSprite;
	private int totalSpriteWeights;
	private bool isInit;

	public float speed = -10.0f;
	public float interval = 100.0f;
	public float startDelay = 0.0f;
	public float spawnChance = 1.0f;
	[SortingLayer]
	public int sortingLayerID;
	public int sortingOrder = 0;
	public bool preWarm = false;
	public bool randomizeObjectPositions = true;
	public bool randomizeSpriteFlips;
	public bool preventOverlap;
	public bool preventUsingSameSprite = true;
	public bool spawnAPair = true;
	public bool flipSpritesY;

	public SpriteRenderer spritePrefab;

	public SpriteBackgroundEntityConfig[] spriteEntities;

	public int maxObjects = 3;


	public override void UpdateLayer(Camera camera, float deltaTime)
	{
		if (!isInit) 
		{
			return;
		}
		if (spriteEntities.Length == 0)
		{
			return;
		}

		timer += deltaTime;
		if (timer >= interval)
		{
			if(spawnAPair && Random.value <= pairChance)
			{
				// The inner call spawns the first sprite and its slot becomes pairIndex for the
				// second; if the first fails, -1 makes the second an ordinary spawn.
				if(SpawnObject(false, SpawnObject(false)) != -1)
				{
					pairChance = 0f;
				} else {
					pairChance = 1f;
				}
			} else {
				pairChance += 0.33f;
				SpawnObject();
			}
			// Reset even when nothing spawned, so the next attempt waits a full interval.
			timer = 0f;
		}
		for (int i = 0; i < sprites.Length; i++)
		{
			if (sprites[i] != null)
			{
				sprites[i].gameObject.transform.Translate(new Vector2(speed * deltaTime, 0f));
				// A sprite is released once its right edge passes the camera's left bound.
				if (sprites[i].bounds.max.x < cameraBounds.min.x)
				{
					IxnenexPoolManager.Return(sprites[i].gameObject);
					sprites[i] = null;
					currentFreeSpot = i;
					currentSprites--;
				}
			}
		}
	}

	public override void InitLayer(Camera camera)
	{
		if (spriteEntities.Length == 0)
		{
			return;
		}
		cameraBounds = camera.OrthographicBounds(5);
		ClearSprites();
		// Slots are clamped to 1–100, while maxObjects separately caps the live count in
		// SpawnObject.
		sprites = new SpriteRenderer[Mathf.Clamp(maxObjects, 1, 100)];
		currentSprites = 0;
		currentFreeSpot = 0;
		// Starts the timer so the first spawn comes after startDelay; with startDelay 0 it spawns
		// on the first update.
		timer = interval - startDelay;
		lastUsedSprite = -1;
		totalSpriteWeights = 0;
		pairChance = 1.0f;
		for (int i = 0; i < spriteEntities.Length; i++)
		{
			totalSpriteWeights += spriteEntities[i].weight;
		}
		if (preWarm)
		{
			SpawnObject(true);
		}
		isInit = true;
	}

	private int SpawnObject(bool preWarm = false, int pairIndex = -1)
	{
		// A spawnChance of exactly 1 skips the roll.
		if (currentSprites >= maxObjects || (spawnChance != 1f && Random.value > spawnChance))
		{
			return -1;
		}
		int index = 0;
		for (int i = 0; i < sprites.Length; i++)
		{
			// Circular scan starting at currentFreeSpot.
			index = (i + currentFreeSpot) % sprites.Length;
			if (sprites[index] == null)
			{
				int spriteIndex = GetSpriteIndex();
				sprites[index] = IxnenexPoolManager.Create(spritePrefab.gameObject, Vector3.zero, Quaternion.identity).GetComponent<SpriteRenderer>();
				sprites[index].sprite = spriteEntities[spriteIndex].sprite;
				sprites[index].sortingLayerID = sortingLayerID;
				sprites[index].sortingOrder = sortingOrder;
				if (randomizeSpriteFlips)
				{
					sprites[index].flipX = Random.value <= 0.5f;
					sprites[index].flipY = Random.value <= 0.5f;
				}

				if (flipSpritesY)
				{
					sprites[index].flipY = true;
				}
				else if (!randomizeSpriteFlips)
				{
					sprites[index].flipY = false;
				}

				Vector3 extents = sprites[index].bounds.extents;
				// Prewarmed sprites land fully inside the view, inset by their width; others start
				// just past the right edge, plus up to half their width more when randomized. Y is
				// random within the view inset by 0.9 of half-height, or the fixed yPos.
				sprites[index].gameObject.transform.position = new Vector2(
					(preWarm) ? Random.Range(cameraBounds.min.x + (extents.x * 2), cameraBounds.max.x - (extents.x * 2)) : cameraBounds.max.x + extents.x + ((randomizeObjectPositions) ?  Random.Range(0, extents.x) : 0), 
					(randomizeObjectPositions) ? Random.Range(cameraBounds.min.y + (extents.y * 0.9f), cameraBounds.max.y - (extents.y * 0.9f)) : spriteEntities[spriteIndex].yPos);
				// The second sprite of a pair sits 2.1 half-widths right of its partner at their
				// average height.
				if (spawnAPair && pairIndex > -1 && pairIndex < sprites.Length && sprites[pairIndex] != null)
				{
					sprites[index].gameObject.transform.position = new Vector2(
						sprites[pairIndex].gameObject.transform.position.x + (extents.x * 2.1f),
						(sprites[pairIndex].gameObject.transform.position.y + sprites[index].gameObject.transform.position.y) / 2
						);
				}
				if (preventOverlap)
				{

				}
				// Advances from the previous search start, not from the slot just filled.
				currentFreeSpot = (currentFreeSpot + 1) % sprites.Length;
				currentSprites++;
				return index;
			}
		}
		return -1;
	}

	private int GetSpriteIndex()
	{
		// Walks cumulative weights; e.g. weights 2,1,1 with roll 2 pick entry 1. A repeat of the
		// last pick is skipped and the next entry is taken regardless of the roll, wrapping to 0
		// past the end.
		int roll = Random.Range(0, totalSpriteWeights);
		int currentWeight = 0;
		bool lastTry = false;
		int j;
		for (j = 0; j < spriteEntities.Length; j++)
		{
			currentWeight += spriteEntities[j].weight;
			if (roll < currentWeight)
			{
				if (preventUsingSameSprite && j == lastUsedSprite)
				{
					lastTry = true;
					continue;
				}
				lastUsedSprite = j;
				return j;
			}
			if (lastTry)
			{
				lastUsedSprite = j;
				return j;
			}
		}
		lastUsedSprite = j % spriteEntities.Length;
		return lastUsedSprite;

	}

	private void ClearSprites()
	{
		if (sprites != null)
		{
			for (int i = 0; i < sprites.Length; i++)
			{
				if (sprites[i] != null)
				{
					// A pooled object destroyed elsewhere just has its slot cleared.
					if (sprites[i].gameObject != null)
					{
						IxnenexPoolManager.Return(sprites[i].gameObject);
						sprites[i] = null;
					}
					else
					{
						sprites[i] = null;
					}
				}
			}
		}
	}
}
