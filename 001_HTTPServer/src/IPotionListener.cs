/*
 * Callback for a character picking up a potion.
 */
using UnityEngine;

public interface IPotionListener
{
    void OnPickUpPotion(Character current);
}
