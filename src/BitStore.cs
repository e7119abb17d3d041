/*
 * Packs boolean flags into a list of 32-bit ints, one block per 32 flags, and grows the list when
 * a higher bit is set. Bits past the stored blocks read as false. The blocks save and load as a
 * comma-separated list of their int values.
 */
using UnityEngine;
using System.Collections.Generic;

public class BitStore{

	List<int> bits;
	const int BitSize = 32; // this specifies the number of bits per "block"
	
	public BitStore(int numberOfBits){
	    // Sizing example: 40 bits gives index 1, and the extra one makes 2 blocks. An exact
	    // multiple such as 32 also gets one spare block.
	    int numberOfBlocks = GetIndex(numberOfBits);
	    //Plus one for 0 index
	    numberOfBlocks++;
	   
	    bits = new List<int>(numberOfBlocks);
	    for (int i = 0; i < numberOfBlocks; i++){
	        bits.Add(0);
	    }
	}
	
	public BitStore(){
	}
	
	public void SetBit(int bit, bool value){
	    int index = GetIndex(bit);
	    int shift = bit % BitSize;

		if (bits == null){
			bits = new List<int>();
		}
		
		while (bits.Count < index + 1){
			bits.Add(0);
		}
	   
	    if (value){
	        // Setting bit 31 sets the sign bit, so a block can become negative, and the save
	        // string stores it as a negative number.
	        bits[index] |= 1 << shift;
	    }else{
	        bits[index] &= ~(1 << shift);
	    }
	}

	public bool GetBit(int bit){
		int index = GetIndex(bit);
		int shift = bit % BitSize;
		
		// Asking for a bit beyond the stored blocks returns false instead of throwing.
		if (bits == null || bits.Count < index + 1){
			return false;
		}
		
		return ((bits[index] & (1 << shift)) != 0);
	}
	
	private int GetIndex(int bit){
		return bit / BitSize;
	}
	
	/// <summary>
	/// Only blocks that already exist are changed. The value -1 has all 32 bits set.
	/// </summary>
	public void SetAllBits(bool value){
		if (value){
			for (int loop = 0; loop < bits.Count; loop++){
				bits[loop] = -1;
			}
		}else{
			for (int loop = 0; loop < bits.Count; loop++){
				bits[loop] = 0;
			}
		}
	}
	
	public string GetSaveString(){
		string str = "";
		if (bits != null && bits.Count > 0){
			for (int loop = 0; loop < bits.Count; loop++){
				str += bits[loop].ToString() + ",";
			}
		}
		return str;
	}
	
	public void LoadSaveString(string saveline){
		if (Globals.IsValidString(saveline, 2)){
			// Stored blocks beyond the number of entries in the string keep their current values.
			// An entry that falls back to -1 would mark all 32 bits in that block as set.
			string[] vals = saveline.Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries);
			if (bits == null){
				bits = new List<int>();
			}
			
			for (int loop = 0; loop < vals.Length; loop++){
				int value = Globals.TryParseInt(vals[loop], -1);
				if (bits.Count < (loop + 1)){
					bits.Add(value);
				}else{
					bits[loop] = value;
				}
			}
		}
	}
}
