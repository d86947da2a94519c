/*
 * Turns a flat XML text into an array of attribute tables: entry 0 holds the system tag's
 * attributes and each later entry those of one body tag, in text order. ParseString drives the
 * work by repeatedly cutting the used part off the string: first the declaration, then everything
 * outside the system element, then each body tag in turn. After each cut it reads attributes again
 * with GetElementAttributes. Every step finds tags by plain text search.
 */
using System.Collections;
using UnityEngine;
using System;

/// <summary>
/// A simple custom XML parser.
/// The system header ({@code <system...>}) is parsed as one body and the rest of the tags as separate bodies {@code <body...>}.
/// The bodies are returned as an array of hashtables.
/// </summary>
class XMLParser
{
	/// <summary>
	///  Creates a new instance of a simple custom XML parser.
	/// </summary>
	public XMLParser()
    {
    }

	/// <summary>
	/// Gets all attributes of a node of an XML string
	/// </summary>
	/// <returns>The element attributes.</returns>
	/// <param name="aXMLString">String containing the parsable XML.</param>
	/// <param name="aElementName">Name of the element.</param>
	private Hashtable GetElementAttributes(string aXMLString, string aElementName)
	{
		// get the start of the node
		int nodeStartIndex = aXMLString.IndexOf("<" + aElementName + " ");

		// return null if no node was found
		if (nodeStartIndex > -1)
		{
			// get the end of the node
			int nodeEndIndex = aXMLString.IndexOf(">");

			// return null if no proper node was found
			if (nodeEndIndex > nodeStartIndex)
			{
				// create new hashtable where the attributes are going to stored
				Hashtable theAttributes = new Hashtable();

				// set head and tail of the attribute data
				int startIndex = nodeStartIndex + 2 + aElementName.Length;
				// The attribute text runs from just past the tag name's trailing space to the
				// first '>' in the whole string; e.g. for <body a="1" b="2" /> at index 0,
				// startIndex is 0+2+4=6 and the cut is a="1" b="2" /.
				int indexLength = nodeEndIndex - startIndex;

				// crop the attribute data
				string theNodeAttributesString = aXMLString.Substring(startIndex, indexLength);

				// remove whitespaces around the attribute string
				theNodeAttributesString = theNodeAttributesString.Trim();

				// devide attribute section into single attributes
				string[] theNodeAttributes = theNodeAttributesString.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

				// loop through the single attribute data and fill the hashtable
				for (int c = 0; c < theNodeAttributes.Length; c++)
				{
					string attribute = theNodeAttributes[c].ToString();

					// The closing slash of a self-closing tag becomes its own piece after the
					// split and carries no attribute, so it is skipped.
					if (attribute != "/")
					{
						// Each piece must be name="value" with no spaces inside, because pieces
						// were already split on whitespace before this split on '='. A slash
						// written straight after the last value, as in b="2"/>, is cut off.
						string[] itemSplit = attribute.Split(new char[] { '=' });
						string itemKey = itemSplit[0].ToString();
						string itemValue = itemSplit[1].ToString().TrimEnd('/');

						// Dropping the first and last characters strips the quotes: the
						// three-character value "1" becomes Substring(1, 1), just 1; a later
						// attribute with the same name overwrites an earlier one.
						theAttributes[itemKey] = itemValue.Substring(1, itemValue.Length - 2);
					}
				}
				// return the generated hash table.
				return theAttributes;
			}

			// Also reached when the first '>' in the string lies before the tag, so callers must
			// cut away earlier tags first.
			return null;
		}

		return null;
	}


	/// <summary>
	/// Parses the XML on a given XML string to an array of hashtables
	/// </summary>
	/// <returns>The parsed XML as array of hashtables.</returns>
	/// <param name="aXMLString">String containing XML to be parsed.</param>
	public Hashtable[] ParseString(string aXMLString)
	{
		// create new bodylist
		ArrayList theBody = new ArrayList();

		// remove the xml header
		aXMLString = RemoveXMLHeaderTag(aXMLString);

		// create a body from the system tag
		Hashtable systemAttributes = GetElementAttributes(aXMLString, "system");

		// Added even when null, so entry 0 is always the system slot and body entries start at
		// index 1.
		theBody.Add(systemAttributes);

		// remove the body also from the XMLString
		aXMLString = RemoveSystemTag(aXMLString);
		// another quick & dirty solution because the system tag ends in </system> and body tags end on />

		// loop through all body tags
		Hashtable bodyAttributes = GetElementAttributes(aXMLString, "body");

		// RemoveSystemTag must run before this loop: while the system tag's own '>' is still first
		// in the string, GetElementAttributes would find it before the first body and return null
		// at once.
		while (bodyAttributes != null)
		{
			// add the body data to a bodylist
			theBody.Add(bodyAttributes);

			// remove the body also from the XMLString
			aXMLString = RemoveBodyTag(aXMLString);

			// load another body if there exists one
			bodyAttributes = GetElementAttributes(aXMLString, "body");
		}

		// return the bodylist as hashtable
		return theBody.ToArray(typeof(Hashtable)) as Hashtable[];
	}


	/// <summary>
	/// Removes the body tag from XML string.
	/// </summary>
	/// <returns>The XML Body with the body tag removed.</returns>
	/// <param name="aXMLString">String containing the XML Body.</param>
	private string RemoveBodyTag(string aXMLString)
	{
		// get the start and end of the node
		int nodeStartIndex = aXMLString.IndexOf("<body ");
		// Everything through the first '/>' is cut, so body tags are expected to be self-closing,
		// and any text before the tag goes with it.
		int nodeEndIndex = aXMLString.IndexOf("/>");

		// delete the body data if a body exists
		if ((nodeStartIndex > -1) && (nodeEndIndex > nodeStartIndex))
		{
			// set new head and new content of the xml string
			int newHead = nodeEndIndex + 2;

			aXMLString = aXMLString.Substring(newHead);
		}

		return aXMLString;
	}


	/// <summary>
	/// Removes the system tag from XML string.
	/// </summary>
	/// <returns>The XML body with the system tag removed.</returns>
	/// <param name="aXMLString">String containing the XML Body.</param>
	private string RemoveSystemTag(string aXMLString)
	{
		// get the start and end of the node
		int nodeStartIndex = aXMLString.IndexOf(">");
		// Keeps only the text between the first '>' (the end of the opening system tag once the
		// declaration is gone) and the closing tag; e.g. <system v="2"><body a="1"/></system>
		// leaves <body a="1"/>.
		int nodeEndIndex = aXMLString.IndexOf("</system>");

		// delete the system tag if it exists
		if ((nodeStartIndex > -1) && (nodeEndIndex > nodeStartIndex))
		{
			// set new head and tail and therefore new sub-string
			int newHead = nodeStartIndex + 1;
			// Length of the inner text: the closing tag's index minus the first inner index.
			int newTail = nodeEndIndex - newHead;

			aXMLString = aXMLString.Substring(newHead, newTail);
		}

		return aXMLString;
	}


	/// <summary>
	/// Removes the XML header from the XML string.
	/// </summary>
	/// <returns>The XML body with the XML header removed.</returns>
	/// <param name="aXMLString">String containing the xml body.</param>
	private string RemoveXMLHeaderTag(string aXMLString)
	{
		// get the beginning and end of the XML Header
		int nodeStartIndex = aXMLString.IndexOf("<?xml");
		// Everything up to the end of the declaration is dropped, including any text before it.
		int nodeEndIndex = aXMLString.IndexOf("?>");

		// delete the xml header if it exists
		if ((nodeStartIndex > -1) && (nodeEndIndex > nodeStartIndex))
		{
			// set the new head and therefore the new sub-string
			int newHead = nodeEndIndex + 2;

			// Without a declaration the string is returned unchanged.
			aXMLString = aXMLString.Substring(newHead);
		}

		return aXMLString;
	}
}

/// <summary>
/// Represents an XML tag.
/// </summary>
class XMLTag
{
	// name of the tag
	public string Name;

	// value of the XML tag
	public UnityEngine.Object Value;

	// an array of children elements
	public ArrayList Children = new ArrayList();

	/// <summary>
	/// Creates an instance of the XML tag with a given name and value.
	/// </summary>
	/// <param name="aName">Name.</param>
	/// <param name="aValue">Value.</param>
	private XMLTag(string aName, UnityEngine.Object aValue)
	{
		// sets the given name
		this.Name = aName;
		// sets the given value
		this.Value = aValue;
	}
}
