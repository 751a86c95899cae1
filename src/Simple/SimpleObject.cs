using UnityEngine;
using System;

namespace Simple {

	/// <summary>
	/// Parses one argument and recursively chains the rest through next; an empty line gives a
	/// NOTYPE object with no next.
	/// </summary>
	public class SimpleObject {
		private SimpleObject mNext;
		private DataType mType;
		private int m_IData;
		private float m_FData;
		private string m_SData;

		//
		// Constructor
		//
		public SimpleObject(string args) {
			//
			// Initialize data members
			//
			mNext = null;
			mType = DataType.NOTYPE;
			m_FData = 0.0f;
			m_IData = 0;
			m_SData = String.Empty;		
			
			//
			// Check to see if arguments is empty
			//
			if( String.Empty.Equals(args) == false ) {
				//
				// Check to see if the first character is a '"' that has a closing '"'; an unclosed
				// one is read as part of a plain argument
				//
				bool quoted = args.Substring(0, 1).Equals("\"") && args.IndexOf("\"", 1) > 0;
				string quoted_arg = String.Empty;

				//
				// Pare off string surrounded by '"'
				//
				if( quoted == true ) {
					// pos is the closing quote's index after the opening one, e.g. "ab c" 5 gives
					// pos 4, argument ab c and remainder 5.
					int pos = args.Substring(1, args.Length-1).IndexOf("\"");
					quoted_arg = args.Substring(1, pos);
					args = args.Substring(pos+2, args.Length-(pos+2)).TrimStart(' ');	
				}
			
				//
				// Next argument and next command
				//
				string[] token = args.Split(' ');
				if( token.Length > 1 || (quoted == true && args.Length > 0) ) {
					string next_command = String.Empty;
					// Quoted input has already removed its argument, so every token passes on;
					// otherwise token 0 is this argument.
					for(int i = ((quoted == true) ? 0 : 1); i < token.Length; i++) {
						if( i > ((quoted == true) ? 0 : 1) ) 
							next_command += " ";
						next_command += token[i];
					}
			
					mNext = new SimpleObject(next_command);
				}
			
				string arg = (quoted == true) ? quoted_arg : token[0];

				//
				// Attempt integer conversion
				//
				if( hasNoType() == true ) {
					int itryresult = 0;
					Int32.TryParse(arg, out itryresult);
					// TryParse also yields 0 on failure, so a zero counts only when the text is
					// exactly "0".
					if( arg.Equals("0") == true && itryresult == 0 || itryresult != 0 ) {
						m_IData = itryresult;
						mType = DataType.INT;
					}
				}
			
				//
				// Attempt floating conversion
				//
				if( hasNoType() == true ) {
					try {
						m_FData = float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture);
						mType = DataType.FLOAT;
					} catch (Exception) {}
				}
			
				if( hasNoType() == true ) {
					// Consecutive spaces give empty tokens, which stay NOTYPE.
					if( arg.Equals(String.Empty) == false ) {
						m_SData = arg;
						mType = DataType.STRING;						
					} else {
						mType = DataType.NOTYPE;
					}
				}
			}
		}

		//
		// Next command
		//
		public SimpleObject next {
			get { return mNext; }
		}

		public int iData {
			get { return m_IData; }
		}

		public float fData {
			get { return m_FData; }
		}

		public string sData {
			get { return m_SData; }
		}

		//
		// Functions to check the type of the data
		//
		public bool hasNoType() {
			return mType == DataType.NOTYPE;
		}
		
		public bool isInt() {
			return mType == DataType.INT;
		}
		
		public bool isFloat() {
			return mType == DataType.FLOAT;
		}
		
		public bool isString() {
			return mType == DataType.STRING;
		}
	}

}
