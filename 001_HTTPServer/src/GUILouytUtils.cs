/*
 * Draws an IMGUI list in which a single click selects an item, a double click selects and confirms
 * it, and the arrow keys move the selection. Call it from OnGUI on every event so layout and
 * repaint agree.
 */
using UnityEngine;

public class GUILouytUtils
{
    public static bool SelectionList( ref int selected, GUIContent[] list, GUIStyle elementStyle )
    {
        for( int i = 0; i < list.Length; i ++ )
        {
            Rect r = GUILayoutUtility.GetRect( list[ i ], elementStyle );
            
            bool isCursor = r.Contains( Event.current.mousePosition );
            // Only a double click returns true, so callers act on an item only when it is
            // confirmed.
            if( isCursor && Event.current.type == EventType.MouseDown && Event.current.clickCount == 1 )
            {
                selected = i;
                Event.current.Use();
                return false;
            }
            if( isCursor && Event.current.type == EventType.MouseDown && Event.current.clickCount == 2 )
            {
                selected = i;
                Event.current.Use();
                return true;
            }
            // Event.Use turns the event into EventType.Used, so although this check runs per item,
            // each key press moves the selection once, clamped to 0..Length-1.
            if( Event.current.type == EventType.keyDown && Event.current.keyCode == KeyCode.DownArrow )
            {
                if( selected < list.Length - 1 )
                {
                    selected++;
                }
                Event.current.Use();
            }
            else if( Event.current.type == EventType.keyDown && Event.current.keyCode == KeyCode.UpArrow )
            {
                if( selected > 0 )
                {
                    selected--;
                }
                Event.current.Use();
            }
            else if( Event.current.type == EventType.repaint )
            {
                elementStyle.Draw( r, list[ i ], isCursor, false, selected == i, false );
            }
        }

        return false;
    }
}
