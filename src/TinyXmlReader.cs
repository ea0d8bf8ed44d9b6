using System;
using UnityEngine;

/// <summary>
/// Small wrapper class for reading xml and HTML
/// </summary>
public class TinyXmlReader {
	private int idx;
	public bool isOpeningTag;
	private string xmlString = string.Empty;

	public string tagName = string.Empty;
	public string content = string.Empty;

	/// <summary>
	/// Constructor that sets the xml string to read
	/// </summary>
	/// <param name="newXmlString">string of xml to read</param>
	public TinyXmlReader(string newXmlString) {
		xmlString = newXmlString;
	}

	/// <summary>
	/// Returns the first index of a character inside a string
	/// </summary>
	/// <returns>Index of a character (-1 if it is not found)</returns>
	/// <param name="_c">Character to find</param>
	/// <param name="_i">Starting index of the search</param>
	private int IndexOf(char _c, int _i) {
		for (int i = _i; i < xmlString.Length; i++) {
			if (xmlString[i] == _c) {
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Reads xml given with the constructor or from previous read
	/// </summary>
	/// <returns>The read flag.</returns>
	public bool Read() {
		// Once idx is -1 it stays there, so every later call returns false without searching
		// again.
		if (idx>-1) {
			idx = xmlString.IndexOf("<", idx);
		}

		if (idx == -1) {
			return false;
		}

		// go to the first char of the tag
		idx++;

		// find the first space or '>' char after idx
		int endIdx1 = IndexOf('>', idx);
		int endIdx2 = IndexOf(' ', idx);

		// A '>' that comes before the first space ends the tag name, so "<a>" yields "a" even when
		// a space appears later in the text.
		if (endIdx2 == -1 || endIdx1 < endIdx2) {
			endIdx2 = endIdx1;
		}

		if (endIdx1 == -1) {
			return false;
		}

		tagName = xmlString.Substring(idx, endIdx2 - idx);
		// Parsing resumes at the '>', so attributes between the name and '>' are skipped and never
		// read.
		idx = endIdx1;

		// If the tag is a closing tag "</...>"
		if (tagName.StartsWith("/")) {
			isOpeningTag = false;
			tagName = tagName.Remove(0, 1);
		} else {
			isOpeningTag = true;
		}

		// get content of the tag
		if (isOpeningTag) {
			// Content is only the text up to the next '<', so for nested tags it is whatever sits
			// before the first child tag.
			int nextTagIdx = xmlString.IndexOf("<", idx);

			// An opening tag with no later '<' ends reading; tagName is already updated but
			// content keeps its previous value.
			if (nextTagIdx == -1) {
				return false;
			}

			content = xmlString.Substring(idx + 1, nextTagIdx - idx - 1);
			content = content.Trim();
		}

		return true;
	}

	/// <summary>
	/// Reads xml given with the constructor or from previous read, abort if the ending tag is reached.
	/// </summary>
	/// <returns>The read flag.</returns>
	/// <param name="endingTag">String of the ending tag.</param>
	public bool Read(string endingTag) {
		bool read = Read();

		// The ending tag reports false even when Read itself succeeded, so a loop on this call
		// stops there.
		if (tagName == endingTag && !isOpeningTag) {
			read = false;
		}

		return read;
	}
}
