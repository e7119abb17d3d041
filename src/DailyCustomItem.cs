/*
 * Holds a date string paired with a description, both set by the constructor.
 */
using UnityEngine;

public class DailyCustomItem{
	public string Date;
	public string Description;
	
	public DailyCustomItem(string theDate, string theDescription){
		Date = theDate;
		Description = theDescription;
	}
}
