/*
 * Static text helpers that filter a string down to ASCII digits, ASCII letters, or both
 * (optionally with '-'), and that test a whole string against a digit or alphanumeric regex.
 */
using System;
using UnityEngine;

public class GoeOtherAPI : MonoBehaviour
{
	public GoeOtherAPI()
	{
		
	}

	/// <summary>
	/// Keeps characters from '0' to '9' by code unit, so non-ASCII digits are dropped; e.g. "a1-b2"
	/// gives "12". A null text throws when enumerated.
	/// </summary>
	public static string ExtractsStringOfNumber(string text) {
		string newText = string.Empty;
		
		foreach (char codeUnit in text) {
			if (((0 <= codeUnit.CompareTo('0')) && (codeUnit.CompareTo('9') <= 0))) {
				newText += codeUnit;
			}
		}
		
		return newText;
	}
	
	public static string ExtractsStringOfAlphabet(string text) {
		string newText = string.Empty;
		
		foreach (char codeUnit in text) {
			if (((0 <= codeUnit.CompareTo('a')) && (codeUnit.CompareTo('z') <= 0)) || ((0 <= codeUnit.CompareTo('A')) && (codeUnit.CompareTo('Z') <= 0))) {
				newText += codeUnit;
			}
		}
		
		return newText;
	}

	public static string ExtractsStringOfAlphanumeric(string text) {
		string newText = string.Empty;
		
		foreach (char codeUnit in text) {
			if (((0 <= codeUnit.CompareTo('0')) && (codeUnit.CompareTo('9') <= 0)) ||
			    ((0 <= codeUnit.CompareTo('a')) && (codeUnit.CompareTo('z') <= 0)) || ((0 <= codeUnit.CompareTo('A')) && (codeUnit.CompareTo('Z') <= 0))) {
				newText += codeUnit;
			}
		}
		
		return newText;
	}

	/// <summary>
	/// Same as ExtractsStringOfAlphanumeric but also keeps '-'; e.g. "a1-b2" stays "a1-b2" while
	/// "a1_b2" gives "a1b2".
	/// </summary>
	public static string ExtractsStringOfLoginId(string text) {
		string newText = string.Empty;
		
		foreach (char codeUnit in text) {
			if (((0 <= codeUnit.CompareTo('0')) && (codeUnit.CompareTo('9') <= 0)) ||
			    ((0 <= codeUnit.CompareTo('a')) && (codeUnit.CompareTo('z') <= 0)) || ((0 <= codeUnit.CompareTo('A')) && (codeUnit.CompareTo('Z') <= 0)) ||
			    (codeUnit.CompareTo('-') == 0)) {
				newText += codeUnit;
			}
		}
		
		return newText;
	}

	/// <SUMMARY>
	/// 対象が数値であるか判定する
	/// </SUMMARY>
	public static bool IsMatchNumber(string text)
	{
		// The + makes an empty string return false, and a new Regex is built on each call.
		System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[0-9]+$");
		return regex.IsMatch(text);
	}
	
	/// <SUMMARY>
	/// 対象が英数字であるか判定する
	/// </SUMMARY>
	public static bool IsMatchAlphanumeric(string text)
	{
		System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[a-zA-Z0-9]+$");
		return regex.IsMatch(text);
	}
}
