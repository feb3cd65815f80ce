/*
 * Cell element definition whose layer number is parsed from a serialized position string on every
 * read.
 */
using System;
using UnityEngine;

[Serializable]
public class CellElementLibItem : BaseLibItem {
	[SerializeField] private string position;
	public int points;
	public bool colored;

	public int Layer => int.Parse(position);

	public override void Init() {}
}
