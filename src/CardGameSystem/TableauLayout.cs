/*
 * Defines the data Tableau reads to arrange a table: a layout asset with grid size, anchor,
 * margins, accepted aspect range and a list of deck placements. Each LayoutDeck names a scene
 * object, its cell and offset, visibility flags, and optional shape data handed whole to the deck
 * when ReplaceShapeData is set.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace CardGameSystem
{
    [Serializable]
    public class LayoutDeck
    {
        [BoxGroup("Deck")]
        public string DeckName;

        [BoxGroup("Deck")]
        public int Column;

        [BoxGroup("Deck")]
        public int Row;

        [BoxGroup("Deck")]
        public Vector2 Offset;

        [BoxGroup("Deck")]
        public bool ShadowEnabled, MarkEnabled, DeckEnabled;

        [ToggleGroup("ReplaceShapeData", "Deck Shape")]
        public bool ReplaceShapeData;
        [ToggleGroup("ReplaceShapeData")]
        public float Rotation;

        [ToggleGroup("ReplaceShapeData")]
        public Vector2 Direction;
        [ToggleGroup("ReplaceShapeData")]
        public float Distance;

        [ToggleGroup("ReplaceShapeData")]
        public Vector2 EndPoint;
        [ToggleGroup("ReplaceShapeData")]
        public bool UseDirection;

        [ToggleGroup("ReplaceShapeData")]
        [LabelText("Closed Min")]
        public float MinSpaceClosed;
        [ToggleGroup("ReplaceShapeData")]
        [LabelText("Closed Max")]
        public float MaxSpaceClosed;

        [ToggleGroup("ReplaceShapeData")]
        [LabelText("Opened Min")]
        public float MinSpaceOpened;
        [ToggleGroup("ReplaceShapeData")]
        [LabelText("Opened Max")]
        public float MaxSpaceOpened;
        [ToggleGroup("ReplaceShapeData")]
        public bool ShrinkInTop;
        [ToggleGroup("ReplaceShapeData")]
        public bool UseCardVisibleRange;

        [ToggleGroup("ReplaceShapeData")]
        public bool CalculateWhenLocked = true;
        [ToggleGroup("ReplaceShapeData")]
        public float DragRate = 1f;
        [ToggleGroup("ReplaceShapeData")]
        public float KeepRate = 1f;
        [ToggleGroup("ReplaceShapeData")]
        public int CardVisibleCount = -1;
    }

    [Serializable]
    [CreateAssetMenu(menuName = "Card Game Engine/Create Tableau Layout", fileName = "TableauLayout_")]
    public class TableauLayout : ScriptableObject
    {
        [HorizontalGroup("LayoutGrp")]
        public int Colums;
        [HorizontalGroup("LayoutGrp")]
        public int Rows;
        public Vector2 LayoutOffset;

        // The layout shrink the grid size with this amount
        [HorizontalGroup("MarginGrp")]
        public float GridMargin = 0;

        // The layout shrink the card size with this amount
        [HorizontalGroup("MarginGrp")]
        public float CardMargin = 0;

        public enum GridAnchor
        {
            UpperLeft,
            UpperCenter,
            UpperRight,
            MiddleLeft,
            MiddleCenter,
            MiddleRight,
            LowerLeft,
            LowerCenter,
            LowerRight
        }

        /// <summary>
        /// Chooses which edge or centre the grid hugs when its proportions leave spare room in the
        /// rect.
        /// </summary>
        public GridAnchor Anchor;

        public Vector2 CellSize = Vector2.one;
        /// <summary>
        /// Multiplies the rect's world bounds before the grid is fitted.
        /// </summary>
        public float CellScale = 1.0f;

        [SerializeField]
        public List<LayoutDeck> Decks = new List<LayoutDeck>();

        [Range(10, 24)]
        public int MinAspectRatio = 10;
        [Range(10, 24)]
        public int MaxAspectRatio = 24;
    }
}
