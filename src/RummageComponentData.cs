/*
 * Holds rummage settings: a needed item ID with a show flag, an interaction time of 110, one
 * resource to draw, and a chance list to draw from.
 */
using System.Collections.Generic;
using System.Xml.Serialization;


	public class RummageComponentData : BuildingComponentDataBase
	{
		public bool ShowIfCharacterHasItem;
		public int NeededItemId;
		public float InteractionTime = 110;
		public int ResourcesToDraw = 1;
		public List<RandomValueChance> ItemsToDraw = new List<RandomValueChance>();


		public RummageComponentData() : base() { }
		public RummageComponentData(BuildingType type) : base(type) { }
	}
