/*
 * Serializable list of the card data that makes up one deck.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace CardGameSystem {
    [Serializable]
    public class DeckData {
        public List<CardData> CardList = new List<CardData>();
    }
}
