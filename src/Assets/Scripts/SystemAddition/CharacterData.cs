/*
 * Pairs a character number with a text id, both set by the constructor.
 */
using UnityEngine;

public struct CharacterData
{
	public int numberCharacter;
	public string textId;

	public CharacterData(int number_character, string text_id)
	{
		this.numberCharacter = number_character;
		this.textId = text_id;
	}
}
