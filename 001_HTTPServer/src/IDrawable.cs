/*
 * Contract for objects that draw themselves and report their Rect.
 */
using UnityEngine;

public interface IDrawable
{
	void Draw();
	Rect GetRect();
}
