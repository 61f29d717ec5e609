using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class ResourceManager {

	// A dictionary of resources
	// Each item's string key is the location of the asset, whereas each key's value is the asset itself.
	private static SortedDictionary<string, Object> _resourceDictionary = new SortedDictionary<string, Object>();

	// Gets a resource from the resources folder.
	public static Object GetResource(string filePath) {

		// Stays null when the lookup throws or the load fails, so callers get null in both cases.
		Object globalResource = null;

		// A null filePath makes the dictionary lookup throw, and the catch turns that into a null
		// return with no warning.
		try
		{

		// Attempt to get a global resource out of the dictionary.
		var containsResource = _resourceDictionary.TryGetValue(filePath, out globalResource);

		// If it doesn't exist, or if it is empty...
		if ( globalResource == null ) {

			// Try to get the resource from the resource folder.
			globalResource = Resources.Load(filePath);

			// Add it to the dictionary.
			if ( globalResource != null ) {

				// Replace value if it contains resource already (just as a safeguard)...
				if ( containsResource ) {
					// This is reached when a key is kept with a null value, or with a Unity object
					// that compares equal to null after being destroyed, so it is reloaded in
					// place.
					_resourceDictionary[filePath] = globalResource;
				}
				// Or, simply add it to the dictionary.
				else { 
					// Add would throw on an existing key, so it is only used when the lookup found
					// no entry.
					_resourceDictionary.Add(filePath, globalResource);
				}

			} // End >if globalResource does exist.

			else {
				// Debug.
				Debug.LogWarning("Unable to load resource: "+filePath);
			}

		} // End <if globalResource does not exist.

		} // End try.

		// Catch any errors that get thrown
		catch { return null; }

		// Otherwise, just carry onward.
		return globalResource;

	}

	// Removes a resource from storage
	public static void ClearResource(string filePath)
	{
		// If resource is in storage...
		if (_resourceDictionary.ContainsKey(filePath))
		{
			// Set the resource to null, just so we know it's gone.
			_resourceDictionary[filePath] = null;

			// Remove the entry from the dictionary.
			_resourceDictionary.Remove(filePath);
		}
	}

	// Removes all resources from storage
	public static void ClearAllResources()
	{
		// Duplicate the entry dictionary to ensure we don't have a collection modified error.
		var keysCopy = _resourceDictionary.Keys.ToList();
		
		// Set each instance to null...
		foreach(var entry in keysCopy) {
			// This writes values only over a copied key list, so the keys are not changed while
			// enumerating.
			_resourceDictionary[entry] = null;
		}
		
		// ... then clear the dictionary of all entries.
		_resourceDictionary.Clear();

	}

	// Checks if a resource exists within the dictionary.
	public static bool ContainsResource(string filePath)
	{
		// Attempt to return the status of the dictionary.
		return _resourceDictionary.ContainsKey(filePath);
	}
	
}
