/*
 * Loads key/value text tables from three text assets and serves lookups by id. One component is
 * fetched from a resource prefab the first time the static property is read. The dialogue and
 * description tables load together on the first lookup into either, and blueprint codes load on
 * their own. Each table is parsed by dropping lines that start with a semicolon, splitting the
 * text on '#', and splitting each entry at its first '='.
 */
using UnityEngine;
using System.Collections;

public class Screenplay : MonoBehaviour {
	
	public TextAsset dialogues;
	public TextAsset descriptions;
	public TextAsset blueprints;
	static Screenplay _instance;
	
	Hashtable dialogueStrings;
	Hashtable descriptionStrings;
	Hashtable blueprintCodes;
		
	public static Screenplay instance
	{
		get
		{
			if (_instance == null)
			{
				// Takes the component from the loaded prefab asset and caches it in the static
				// field, so later reads skip the load.
				_instance= (Screenplay)((GameObject)Resources.Load("Screenplay")).GetComponent(typeof(Screenplay));
			}
			return _instance;
		}
	}
		
	protected void LoadAssets()
	{		
		LoadStrings(descriptions, out descriptionStrings);		
		LoadStrings(dialogues, out dialogueStrings);
		DontDestroyOnLoad(gameObject);
	}
	
	void LoadStrings(TextAsset textAsset, out Hashtable strings)
	{
		strings = new Hashtable();
		
		// Split comments
		
		string[] lines = textAsset.text.Split("\n"[0]);
		string cleaned = string.Empty;
		foreach(string l in lines)
		{
			if (!l.Trim().StartsWith(";"))
				cleaned+=l+"\n";

		}
			
		// Text before the first '#' becomes an entry too, if it is not blank.
		string[] texts = cleaned.Split("#"[0]);
		
		
		foreach(string txt in texts)
		{
			string comp = txt.Trim();
			
			if (comp == string.Empty || comp.StartsWith(";"))
				continue;
						
			// Splits at the first '=', so a value may contain more '=' signs: "#a = b=c" gives key
			// "a" and value "b=c".
			string id = comp.Substring(0,comp.IndexOf("=")).Trim();
			string strval = comp.Substring(comp.IndexOf("=")+1).Trim();						
			// Hashtable.Add throws if an id appears twice.
			strings.Add(id,strval);
		}
	}

	public string GetBlueprintName(string code)
	{
		if (blueprintCodes==null)
		{
			LoadStrings(blueprints,out blueprintCodes);
		}

		Debug.Log("Codes: "+blueprintCodes.Count + " " + code + " "+blueprintCodes.ContainsKey(code));
		
		foreach(string k in blueprintCodes.Keys)
		{
			Debug.Log(k);
		}
		
		if (blueprintCodes.ContainsKey(code))
			return blueprintCodes[code].ToString();
		else
			return null;
	}

	public string GetString(string id)
	{
		// Both tables load in one call, so checking either one is enough.
		if (dialogueStrings==null)
			LoadAssets();
				
		return GetString(dialogueStrings,id);
	}
	
	public string GetDescription(string id)
	{
		if (descriptionStrings == null)
			LoadAssets();
		
		return GetString(descriptionStrings,id);
	}
	
	public string[] GetStrings(string[] ids)
	{
		string[] outp = new string[ids.Length];
		for (int i=0;i<ids.Length;i++)
		{
			outp[i] = GetString(ids[i]);
		}
		return outp;
	}
	
	public  bool HasDescription(string id)
	{
		if (descriptionStrings == null)
			LoadAssets();
		
		return descriptionStrings.ContainsKey(id);
	}
	
	public string GetString(Hashtable strings, string id)
	{
		// A missing id logs a warning and returns an empty string, while GetBlueprintName returns
		// null instead.
		if (strings[id]==null)
		{
			Debug.LogWarning("String not found: "+id);
			return string.Empty;
		}
		
		return strings[id].ToString();
	}
}
