/*
 * Directions are bit flags that combine with |, for example North | East = 9.
 */
using UnityEngine;
using CardGameSystem;

[System.Flags]
public enum TileDirection
{
    None  = 0,
    North = 1, 
    West  = 2, 
    South = 4, 
    East  = 8 
}
