/*
 * Declares a contract for objects that supply a save string and an identifier.
 */
using UnityEngine;

interface Savable {
	string GetSaveString();
	string GetID();
}
