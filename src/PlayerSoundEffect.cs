/*
 * Adds two player shortcuts that play named clips from the inherited SoundEffect table.
 */
using UnityEngine;

public class PlayerSoundEffect : SoundEffect
{
    public void PlayCollectOrb()
    {
        PlaySound("Collect_orb");
    }
    public void PlayCollectiblePick()
    {
        PlaySound("Collectible_pick");
    }
}
