/*
 * Static helpers for scene objects and strings: child lookup, layer assignment over a hierarchy,
 * word wrapping, extension stripping and ASCII conversion.
 */
using System;
using System.Text;

using UnityEngine;

public static class Func {
	public static GameObject FindChild(GameObject pRoot, string pName) {
		// Transform.FindChild returns null when no direct child has that name, so reading
		// .gameObject then throws.
		return pRoot.transform.FindChild(pName).gameObject;
	}
	
	public static void SetLayerRecursively(Transform obj, int aLayer) {
		// GetComponentsInChildren includes obj's own Transform but skips inactive descendants, so
		// those keep their old layer.
		Transform[] array = obj.GetComponentsInChildren<Transform>();
		foreach (Transform transform in array) {
			transform.gameObject.layer = aLayer;
		}
	}
	
	public static void SetLayerRecursively(this GameObject obj, int aLayer) {
		Transform[] array = obj.GetComponentsInChildren<Transform>();
		foreach (Transform transform in array) {
			transform.gameObject.layer = aLayer;
		}
	}
	
	/// <summary>
	/// Wraps text to at most lineLength characters per line, breaking at the last whitespace before
	/// the limit. Example "aa bb cc" with lineLength 4 gives "aa", "bb", "cc", each followed by a
	/// line break.
	/// </summary>
	public static string BreakText(this string txt, int lineLength) {
		
		StringBuilder builder = new StringBuilder();
		txt = txt.Replace("\r\n","\n");
		txt = txt.Replace("\r","\n");
		txt = txt.Trim(); // remove all unneeded whitespaces
		
		int head = 0;
		// tail is the last index allowed on the current line; with text of one character or
		// lineLength of 1 or less, the normalized text comes back unwrapped.
		int tail = Mathf.Min(lineLength, txt.Length)-1;
		int lengthOffsetMeter = 0;
		bool done = false;
		
		if(tail <= head)
			return txt;
		
		while(!done) {
			
			int idxEndl = txt.IndexOf('\n', head);
			// Existing line breaks that fall before tail are copied as they are, and the window
			// restarts after each one.
			while(idxEndl >= 0 && idxEndl < tail) {
				builder.Append(txt.Substring(head, idxEndl-head+1));
				head = idxEndl+1;
				tail = Mathf.Min(lineLength + head, txt.Length)-1;
				idxEndl = txt.IndexOf('\n', head);
			}
			
			// The step -=2 then ++ moves i back by one per pass, scanning from tail toward head
			// for a break point.
			for(int i = tail; i > head; i-=2,i++) {
				if(Char.IsWhiteSpace(txt, i)) {
					while(Char.IsWhiteSpace(txt, head))
						head++;
					builder.AppendLine(txt.Substring(head, i-head));
					head = i;
					break;
				}
				// Reached only while i sits on the last character, meaning the rest of the text
				// fits, so it is emitted whole and the loop ends.
				if(i == txt.Length-1) {
					while(Char.IsWhiteSpace(txt, head))
						head++;
					builder.AppendLine(txt.Substring(head));
					done = true;
					break;
				}
				// No whitespace between head and tail, so the word is cut hard at tail.
				if(i == head+1) {
					while(Char.IsWhiteSpace(txt, head))
						head++;
					builder.AppendLine(txt.Substring(head, tail-head));
					head = tail;
					break;
				}
			}
			
			tail = Mathf.Min(lineLength + head, txt.Length)-1;
		}
		
		return builder.ToString();
	}
	
	public static string StripExtension(string path) {
		int index;
		// Cuts at the last '.', so "Levels.xml" becomes "Levels"; a path without a dot is returned
		// unchanged.
		if((index = path.LastIndexOf('.')) == -1)
			return path;
		return path.Substring(0,index);
	}
	
	public static string UnicodeToAscii(string text) {
       
        Encoding unicode = Encoding.Unicode;
        Encoding ascii = Encoding.ASCII;
        byte[] unicodeBytes = unicode.GetBytes(text);
        // The ASCII encoding replaces every character outside the ASCII range with '?' during the
        // conversion.
        byte[] asciiBytes = Encoding.Convert(unicode, ascii,unicodeBytes);

        char[] charAscii = new char[ascii.GetCharCount(asciiBytes, 0, asciiBytes.Length)];
        ascii.GetChars(asciiBytes, 0, asciiBytes.Length, charAscii, 0);
        return new String(charAscii);
    }
}
