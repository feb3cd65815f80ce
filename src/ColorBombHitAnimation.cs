/*
 * Shows a color bomb's strike: a ray from the bomb cell to each target cell, followed by a glow at
 * that target. Init tints the prefab materials by color id, computes per-cell timings and
 * positions, and spawns inactive instances. Update advances the clock and activates each ray and
 * glow once its delay has passed. When the largest per-cell end time is reached, Update destroys
 * every instance. The caller's per-cell delays are shifted 500 earlier, and the delays list needs
 * at least as many entries as cells.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorBombHitAnimation : BaseFieldAnimation
{
	
	const int BLOB_HEAD_START_TIME = 25;
	private List<HelperData> _data;
	private GameObject _rayPrefab;
	private GameObject _circlePrefab;

	private const float CIRCLE_DELAY = 50f;
	private const float CIRCLE_DURATION = 200f;
	public const float ANIM_DURATION = (CIRCLE_DELAY + CIRCLE_DURATION);

	private Vector2 _fromPos = new Vector2(0, 0);
	private Vector2 _toPos = new Vector2(0, 0);

	public ColorBombHitAnimation() : base()
	{}

	public void Init(List<CellData> cells, List<int> delays, CellData epicenter, ColorLibItem colorLib, AnimUpdater updater)
	{
		_rayPrefab = Resources.Load<GameObject>("color_bomb_hit");
		_circlePrefab = Resources.Load<GameObject>("color_bomb_gem_glow");
		_data = new List<HelperData>();

		float maxAnimTime = 0;
		// A new Color is transparent black, which stays in use for any color id outside 1 to 6.
		Color color = new Color();

		switch (colorLib.id)
		{
			case 1:
				color = ColorConst.BOMB_EFFECT_1;
				break;
			case 2:
				color = ColorConst.BOMB_EFFECT_2;
				break;
			case 3:
				color = ColorConst.BOMB_EFFECT_3;
				break;
			case 4:
				color = ColorConst.BOMB_EFFECT_4;
				break;
			case 5:
				color = ColorConst.BOMB_EFFECT_5;
				break;
			case 6:
				color = ColorConst.BOMB_EFFECT_6;
				break;
			default:
				break;
		}
		// Setting the color on sharedMaterial changes the material asset itself, so every instance
		// using that material gets this tint.
		_rayPrefab.GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_TintColor",color);
		foreach (var v in _circlePrefab.GetComponentsInChildren<ParticleSystemRenderer>())
		{
			v.sharedMaterial.SetColor("_TintColor", color); 
		}

		for (var i = 0; i < cells.Count; i++)
		{
			HelperData helperData = new HelperData();
			// Cells are 1.1 units apart and rows grow downward, hence the negated y; row 2, col 3
			// maps to (3.3, -2.2).
			helperData.fromX = 1.1f * epicenter.col;
			helperData.fromY = -1.1f * epicenter.row;
			helperData.toX = 1.1f * cells[i].col;
			helperData.toY = -1.1f * cells[i].row;
			// Example: a delay of 700 gives a ray at 200, a glow at 250 and an end at 450.
			helperData.rayDelay = delays[i]-500;
			helperData.circleDelay = helperData.rayDelay + CIRCLE_DELAY;
			helperData.duration = helperData.circleDelay + CIRCLE_DURATION;

			_data.Add(helperData);
			maxAnimTime = helperData.duration;

			helperData.rayAnim = Object.Instantiate(_rayPrefab,SingletonBehavior<LevelScreen>.Instance.GetFieldView().animationLayer);
			helperData.rayAnim.SetActive(false);
			helperData.circleAnim = Object.Instantiate(_circlePrefab,SingletonBehavior<LevelScreen>.Instance.GetFieldView().animationLayer);
			helperData.circleAnim.SetActive(false);

			_fromPos.x = helperData.fromX;
			_fromPos.y = helperData.fromY;
			_toPos.x = helperData.toX;
			_toPos.y = helperData.toY;

			var angle = Mathf.Atan2(_toPos.y - _fromPos.y, _toPos.x - _fromPos.x) * 180 / Mathf.PI; // atan2 gives the angle between x-axis and point
			helperData.rayAnim.transform.localRotation = Quaternion.Euler(0, 0, angle);

			var distance = Vector2.Distance(_fromPos, _toPos);
			// The ray is pointed at the target and stretched along x in proportion to distance; a
			// target two columns away is 2.2 units off, giving scale 0.22.
			var scaleX = distance * 0.1f;
			helperData.rayAnim.transform.localScale = new Vector3(scaleX, 1, 1);
			helperData.rayAnim.transform.localPosition = new Vector2(helperData.fromX, helperData.fromY);
			helperData.circleAnim.transform.localPosition = _toPos;


			// duration only ever grows, so it ends as the largest per-cell end time, truncated to
			// int.
			if ((int) maxAnimTime > this.duration)
			{
				this.duration = (int) maxAnimTime;
			}
		}


	}
	

	public override void Update(int timePassed)
	{
		this.time += timePassed;

		foreach (var hd in _data)
		{
			if (hd == null) continue;
			if (time >= hd.rayDelay)
			{
				hd.rayAnim.SetActive(true);
			}
			if (time >= hd.circleDelay)
			{
				hd.circleAnim.SetActive(true);
			}

			// The sound call runs once for each cell on every Update.
			AudioManager.Instance.PlaySound("Level/energy", false, 0.05f);
		}
		
		if (IsComplete())
		{
			Cleanup();
		}
	}

	private void Cleanup()
	{
		foreach (var helperData in _data)
		{
			Object.Destroy(helperData.rayAnim);
			Object.Destroy(helperData.circleAnim);
		}
		
		_circlePrefab = null;
		_rayPrefab = null;
		_data = null;
	}

	public override bool IsComplete()
	{
		return this.time >= this.duration;
	}

	public override void ForceComplete()
	{
		// Steps one unit past the remaining time, so time exceeds duration. In that same Update
		// every ray and glow is activated and Cleanup runs.
		this.Update(Mathf.Abs(this.duration - this.time) + 1);
	}

	private class HelperData
	{
		public GameObject rayAnim;
		public GameObject circleAnim;
		public float rayDelay;
		public float circleDelay;
		public float duration;
		public float fromX;
		public float fromY;
		public float toX;
		public float toY;
		public string name;
	}
}
