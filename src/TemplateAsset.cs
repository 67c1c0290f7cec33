/*
 * Unity asset holding a grid of template cells sized dx by dy by dz. InitializeNew resets it to 10
 * by 5 by 10, which is 500 empty cells.
 */
using System;
using TileEngine;
using UnityEngine;

[Serializable]
public class TemplateAsset : ScriptableObject
{
	[SerializeField]
	public int dx;
	[SerializeField]
	public int dy;
	[SerializeField]
	public int dz;
	[SerializeField]
	public TemplateCell[] cells;

	public void InitializeNew()
	{
		this.dx = this.dz = 10;
		this.dy = 5;

		this.cells = new TemplateCell[this.dx * this.dy * this.dz];
		for (var i = 0; i < this.cells.Length; i++)
		{
			this.cells[i] = new TemplateCell();
		}
	}
}
