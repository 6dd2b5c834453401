/*
 * A small JSON tree and parser: each JsonObj node is an object with keyed children, an array with
 * ordered children, or a value that keeps its text as a string. Print turns a tree back into JSON
 * text and quotes every scalar, so numbers set through SetProperty come out as strings such as
 * "1.5". Parse works in two passes: GetTokens splits the text into tokens, then a
 * recursive-descent set of static methods walks those tokens. The walk shares a static token list,
 * cursor and stack of open nodes. Each new child is pushed, and it is popped once its value,
 * object or array is complete.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JsonObj {
	/// <summary>
	/// Which container exists follows the type: the constructor and the Type setter create only the
	/// one that type needs, and a NULL node has neither.
	/// </summary>
	private Dictionary<string, JsonObj> dictionary;
	private List<JsonObj> objectList;
	
	private string value;



	
	public enum JsonType {
		OBJECT, ARRAY, VALUE, NULL
	};
	
	private JsonType type;
	
	public JsonObj(JsonType type) {
		this.type = type;
		
		if (IsObject()) {
			dictionary = new Dictionary<string, JsonObj>();
		} else if (IsArray()) {
			objectList = new List<JsonObj>();
		}
	}
	
	public string Value {
		get {
			return value;
		}
		set {
			this.value = value;
		}
	}

	public JsonType Type {
		get {
			return type;
		}
		// Containers are created lazily, so the parser can turn a NULL placeholder into an object
		// or array before filling it; any container already there is kept.
		set {
			type = value;
			if (IsArray() && objectList == null) {
				objectList = new List<JsonObj>();
			} else if (IsObject() && dictionary == null) {
				dictionary = new Dictionary<string, JsonObj>();
			}
		}
	}
	
	public float f {
		get {
			return GetValueAsFloat(); 
		}
	}
	
	public string str {
		get {
			return Value; 
		}
	}

	public double n {
		get {
			return GetValueAsDouble();
		}
	}
	
	public List<JsonObj> list {
		get {
			return GetList();
		}
	}
	
	/// <summary>
	/// On a node without a dictionary (array, value or NULL) the call is silently ignored.
	/// </summary>
	public void SetProperty(string key, JsonObj value) {
		if (dictionary != null) {
			dictionary[key] = value;		
		}
	}
	
	public void SetProperty(string key, int value) {
		this.SetProperty(key, value.ToString());
	}
	
	/// <summary>
	/// The invariant culture keeps the decimal point a dot, so 1.5 is stored as "1.5" in any locale
	/// and parses back the same way.
	/// </summary>
	public void SetProperty(string key, double value) {
		this.SetProperty(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}
	
	public void SetProperty(string key, float value) {
		this.SetProperty(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}
	
	public void SetProperty(string key, bool value) {
		this.SetProperty(key, value.ToString());
	}
	
	public void SetProperty(string key, string value) {
		JsonObj valueObj = new JsonObj(JsonType.VALUE);
		valueObj.Value = value;
		
		SetProperty(key, valueObj);
	}
	
	
	public bool IsValue() {
		return JsonType.VALUE == type;
	}
	
	public bool IsArray() {
		return JsonType.ARRAY == type;
	}
	
	public bool IsObject() {
		return JsonType.OBJECT == type;
	}
	
	public int GetValueAsInt() {
		return System.Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
	}
	
	public float GetValueAsFloat() {
		return System.Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
	}
	
	public double GetValueAsDouble() {
		return System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
	}
	
	/// <summary>
	/// Convert.ToBoolean accepts "True"/"False" in any case, which matches the "True" that
	/// bool.ToString writes in the bool overload of SetProperty.
	/// </summary>
	public bool GetValueAsBoolean() {
		return System.Convert.ToBoolean(value);
	}
	
	public List<JsonObj> GetList() {
		return objectList;
	}
	
	public void AddToList(JsonObj obj) {
		if (objectList != null) {
			objectList.Add(obj);
		}
	}
	
	/// <summary>
	/// Returns null both for a missing key and for a node that is not an object, so callers can
	/// test for a property with a null check.
	/// </summary>
	public JsonObj this[string key] {
		get {
			if (dictionary != null && dictionary.ContainsKey(key)) {
				return dictionary[key];
			}
			return null;
		}
	}
	
	public void PrintKeys() {
		Dictionary<string, JsonObj>.KeyCollection keyCol = dictionary.Keys;
		foreach(string key in keyCol) {
			Debug.Log(key);
		}
	}
	
	public string Print() {
		if (type == JsonType.VALUE) {
			// Backslashes are escaped before quotes; in the other order the backslash added in
			// front of each quote would be doubled again.
			return "\"" + (value ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
		} else {
			StringBuilder builder = new StringBuilder();
			if (type == JsonType.ARRAY) {
				builder.Append("[");
				bool first = false;
				foreach(JsonObj obj in objectList) {
					if (first) {
						builder.Append(",");
					} else {
						first = !first;
					}
					builder.Append(obj.Print());
				}
				
				builder.Append("]");
				return builder.ToString();
			} else {
				builder.Append("{");
				Dictionary<string, JsonObj>.KeyCollection keyCol = dictionary.Keys;
				bool first = false;
				foreach(string key in keyCol) {
					if (first) {
						builder.Append(",");
					} else {
						first = true;
					}
					// Keys come out in dictionary enumeration order, and each child prints itself
					// recursively.
					builder.Append('"').Append(key).Append('"').Append(":").Append(dictionary[key].Print());
				}
				builder.Append("}");
				return builder.ToString();
			}
			
		}
		
	}
	/**
	 * Parsing methods
	 */
	private static List<Token> GetTokens(string jsonString) {
		// currentValue collects the characters of the token in progress; inString decides whether
		// structural characters are literal text.
		List<Token> tokens = new List<Token>();
		int c = 0;
		StringBuilder currentValue = new StringBuilder();
		bool inString = false;
		
		while(c < jsonString.Length) {
			char current = jsonString[c];
			// Inside a string, \n, \t and \r become control characters and any other escaped
			// character is kept as it is, e.g. \" adds a quote without ending the string.
			if (inString && current == '\\' && c + 1 < jsonString.Length) {
				c += 1;
				currentValue.Append(jsonString[c] == 'n' ? '\n' : jsonString[c] == 't' ? '\t' : jsonString[c] == 'r' ? '\r' : jsonString[c]);
			} else if (inString && current != '"') {
				currentValue.Append(current);
			} else if (current == '{') {
				tokens.Add(new Token(Token.Type.OBJECT_START, "{"));
			} else if (current == '}') {
				// An unquoted value such as 42 has no closing quote, so it is flushed when the
				// next }, ] or comma arrives.
				if (currentValue.Length > 0) {
					tokens.Add(new Token(Token.Type.VALUE, currentValue.ToString().Trim()));
					currentValue.Length = 0;
				}
				tokens.Add(new Token(Token.Type.OBJECT_END, "}"));
			} else if (current == '[') {
				tokens.Add(new Token(Token.Type.ARRAY_START, "["));
			} else if (current == ']') {
				if (currentValue.Length > 0) {
					tokens.Add(new Token(Token.Type.VALUE, currentValue.ToString().Trim()));
					currentValue.Length = 0;
				}
				tokens.Add(new Token(Token.Type.ARRAY_END, "]"));
			} else if (current == '"') {
				if (inString) {
					tokens.Add(new Token(Token.Type.VALUE, currentValue.ToString().Trim()));
				}
				currentValue.Length = 0;
				inString = !inString;
			} else if (current == ',') {
				if (currentValue.Length > 0) {
					tokens.Add(new Token(Token.Type.VALUE, currentValue.ToString().Trim()));
					currentValue.Length = 0;
				}
				tokens.Add(new Token(Token.Type.COMMA, ","));
			}else if (current == ':') {
				tokens.Add(new Token(Token.Type.COLON, ":"));
			} else {
				// Whitespace outside strings is dropped, and other characters build up an unquoted
				// value such as true or -3.5.
				if (!(current == ' ' || current == '\n' || current == '\r' || current == '\t')) {
					currentValue.Append(current);
				}
			}
			c += 1;
		}
		
		return tokens;
	}
	
	public static JsonObj Parse(string jsonString) {
		// The static cursor, stack and token list are reset on each call, so every parse starts
		// fresh.
		i = 0;
		stack = new Stack<JsonObj>();
		tokens = GetTokens(jsonString);
		
		// The root object sits at the bottom of the stack, and top-level key/value pairs are
		// attached to it.
		stack.Push(new JsonObj(JsonType.OBJECT));
		Object();	
		// Any count other than one means the nesting never closed back down to the root, and then
		// null is returned.
		if (stack.Count == 1) {
			return stack.Pop();
		}
		return null;
	}
	
	private class Token {
		public enum Type {
			VALUE, OBJECT_START, OBJECT_END, ARRAY_START, ARRAY_END, COLON, COMMA
		};
		
		public Type type;
		public string value;
		
		
		public Token() {}
		
		public Token(Token.Type type, string value) {
			this.type = type;
			this.value = value;
		}
	}
	
	private static int i = 0;
	private static Stack<JsonObj> stack;
	private static List<Token> tokens;

	private static void Object() {
		//object ::= { expressions } | { }
		if (GetCurrentToken().type == Token.Type.OBJECT_START) {
			NextToken();
			
			if (GetCurrentToken().type != Token.Type.OBJECT_END) {
				Expressions();
			}
		} 
		
		if (GetCurrentToken().type == Token.Type.OBJECT_END) {
			// The root is never popped here, which keeps it for Parse to return.
			if (stack.Count > 1) {
				stack.Pop();
			}
			NextToken();
		}
	}
	
	private static void Expressions() {
		//expresions ::= expression expression-list
		Expression();
		ExpressionList();
	}
	
	private static void Expression() {
		//expression ::= string : val
		// lookahead 2 token.
		Token value = GetCurrentToken();
		// NextToken returns the token after the key, which should be the colon, and moves the
		// cursor onto it.
		Token colon = NextToken();
		if (colon.type == Token.Type.COLON) {
			// The child starts as NULL and is attached and pushed before its value is read; Val
			// then fixes its type.
			JsonObj property = new JsonObj(JsonType.NULL);
			stack.Peek().SetProperty(value.value, property);
			stack.Push(property);
			NextToken();
			Val();
		}
	}
	
	private static void Val() {
		// val ::= object | array | value
		Token t = GetCurrentToken();
		if (t.type == Token.Type.OBJECT_START) {
			// The type is set before descending so that the node has a dictionary or list to
			// receive children.
			stack.Peek().Type = JsonType.OBJECT;
			Object();
		} else if (t.type == Token.Type.ARRAY_START) {
			stack.Peek().Type = JsonType.ARRAY;
			Array();
		} else if (t.type == Token.Type.VALUE) {
			// A scalar is complete at once, so its node is popped right away instead of at a
			// closing bracket.
			JsonObj top = stack.Pop();
			top.Type = JsonType.VALUE;
			top.Value = t.value;
			NextToken();
		}
	}
	
	private static void ExpressionList() {
		// expression-list ::= , expressions | epsilon (nothing)
		if (GetCurrentToken().type == Token.Type.COMMA) {
			NextToken();
			Expressions();
		}
	}
	private static void Array() {
		// arrays ::= [ elements ] | [ ] 
		if(GetCurrentToken().type == Token.Type.ARRAY_START) {
			NextToken();
			Elements();
		}
		
		if (GetCurrentToken().type == Token.Type.ARRAY_END) {
			stack.Pop();
			NextToken();
		}
	}
	
	private static void Elements() {
		///elements ::= val elements-list
		if (GetCurrentToken().type == Token.Type.OBJECT_END || GetCurrentToken().type == Token.Type.ARRAY_END) {
			return;
		}
		
		JsonObj element = new JsonObj(JsonType.NULL);
		stack.Peek().AddToList(element);
		stack.Push(element);
		Val();
		ElementList();
	}
	
	private static void ElementList() {
		// element-list ::= , VALUE_TYPE | epsilon 
		if (GetCurrentToken().type == Token.Type.COMMA) {
			NextToken();
			Elements();
		}
	}
	private static Token GetCurrentToken() {
		if(i < tokens.Count) {
			return tokens[i];
		}
		return null;
	}
	private static Token GetNextToken() {
		
		if (i + 1 < tokens.Count) {
			return tokens[i + 1];
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the token at the new cursor position, i.e. the one after the current token.
	/// </summary>
	private static Token NextToken() {
		Token t = GetNextToken();
		i += 1;
		return t;
	}
	
	
}
