/*
 * Models an in-game message of a few known types, builds it from a received Hashtable, and writes
 * its outgoing fields back into one. Type strings map to enum values through a pair of switch
 * methods, with Unknown for anything unrecognised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BribetiaMessage {	
	public enum Type {
		Gift,
		EnergyRequest,
		EnergyAccepted,
		Unknown = 99,
	}
	
	public string id;		
	/// <summary>
	/// Stays Unknown when the Hashtable has no type key.
	/// </summary>
	public Type type = Type.Unknown;
	public string recipient;
	public string sender;
	public string senderName;
	public string image;
	public string text;
	public string title;
	public bool claimed;
	public bool read;
	public DateTime sentAt;
	public DateTime readAt;
	public ArrayList payload;
	
	public BribetiaMessage() { }
	
	private BribetiaMessage(Hashtable ht) {
		if (ht.ContainsKey("_id")) {
			this.id = ht["_id"].ToString();
		}
		if (ht.ContainsKey("text")) {
			this.text = ht["text"].ToString();
		}
		if (ht.ContainsKey("title")) {
			this.title = ht["title"].ToString();
		}
		if (ht.ContainsKey("recipient")) {
			this.recipient = ht["recipient"].ToString();
		}
		if (ht.ContainsKey("type")) {
			this.type = GetTypeFromString(ht["type"].ToString());
		}
		if (ht.ContainsKey("sender")) {
			this.sender = ht["sender"].ToString();
		}
		if (ht.ContainsKey("sender_name")) {
			this.senderName = ht["sender_name"].ToString();
		}
		if (ht.ContainsKey("payload")) {
			// A payload that is not an ArrayList throws on this cast.
			this.payload = (ArrayList)ht["payload"];
		}
		if (ht.ContainsKey("claimed")) {
			// bool.TryParse ignores case, so a boxed true, whose ToString is "True", parses;
			// unparsable text leaves false.
			bool.TryParse(ht["claimed"].ToString(), out this.claimed);
		}
		if (ht.ContainsKey("read")) {
			bool.TryParse(ht["read"].ToString(), out this.read);
		}

	}
	
	public static Type GetTypeFromString(string t) {
		switch (t) {
			case "gift":
				return Type.Gift;
			case "energy_request":
				return Type.EnergyRequest;
			case "energy_accepted":
				return Type.EnergyAccepted;
		}
		return Type.Unknown;
	}
	
	public static string GetStringFromType(Type t) {
		switch (t) {
			case Type.Gift:
			return "gift";
			case Type.EnergyRequest:
			return "energy_request";
			case Type.EnergyAccepted:
			return "energy_accepted";
		}
		// Unknown maps to an empty string, which GetTypeFromString reads back as Unknown.
		return string.Empty;
	}
	
	public static BribetiaMessage CreateMessageFromHashtable(Hashtable h) {
		return new BribetiaMessage(h);
	}
	
	/// <summary>
	/// Writes only type, recipient, title, text and payload; id, sender, senderName, image,
	/// claimed, read and the dates are not included.
	/// </summary>
	public Hashtable ToHashtable() {
		Hashtable h = new Hashtable();
		h["type"] = GetStringFromType(type);
		h["recipient"] = recipient;
		h["title"] = title;
		h["text"] = text;
		h["payload"] = payload;
		
		return h;
	}
	
	public static List<BribetiaMessage> CreateMessagesFromArrayList(ArrayList list) {
		// A null list gives null rather than an empty list.
		if (list == null) {
			return null;
		}
		
		List<BribetiaMessage> messages = new List<BribetiaMessage>();
		
		foreach (Hashtable ht in list) {
			messages.Add(BribetiaMessage.CreateMessageFromHashtable(ht));
		}
		
		return messages;
	}
}
