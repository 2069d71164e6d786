/*
 * Serializable data for one place: a code, two name parts and labelled descriptions.
 */
using System.Xml.Serialization;

[System.Serializable]
public class MouseHouseLocationData {
	public string Code;
	
	public string PlaceName1;
	public string PlaceName2;
	
	[System.Serializable]
	public class MouseHouseLoc {
		public string Label;
		public string Description;
	}
	
	public MouseHouseLoc[] Locations;
}
