/*
 * Event published by Player.DrinkOil for each sip, carrying that sip's oil and the drink's running
 * total.
 */
using UnityEngine;
using Cydalor.Core;
using Cydalor.Core.Event;

public class PlayerDrinkOilEvt : EventHelper<PlayerDrinkOilEvt> {
	public float TotalOilConsumed;
	public float OilConsumedDelta;
}
