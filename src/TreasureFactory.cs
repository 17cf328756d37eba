/*
 * Returns a Treasure for a type name; the switch has only a default, which returns null.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreasureFactory : Singleton <TreasureFactory> {

	public TreasureFactory() {
	}
	
	public Treasure GetTreasure(string type, List<string> paramList) {
		
		switch (type) {
		default:
			return null;
		}
	}

}
