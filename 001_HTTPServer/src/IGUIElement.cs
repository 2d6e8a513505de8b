/*
 * GUI element contract that splits setup (Init), state update (Tick) and rendering (Draw).
 */
using UnityEngine;

public interface IGUIElement
{
	void Init();
	void Draw();
	void Tick();
}
