/*
 * Moves named values between code and a JSONObject through one set of Serialize calls whose
 * direction depends on the subclass. The writer adds each value as a field of the wrapped object.
 * The reader copies a field back into the ref argument when it exists and has the matching JSON
 * type. Make picks the subclass from a flag and wraps the given JSONObject, so one routine can
 * either fill an object or be filled from it, and can check WriteMode to tell which. The reader
 * also offers Read helpers with fallback values and static hex helpers for UTF-8 text.
 */
using UnityEngine;
using System.Xml.Serialization;

namespace GLib
{
public abstract class GUtJsSerializer
{
	public abstract bool WriteMode();

	public abstract bool Serialize( string name, ref bool b );
	public abstract bool Serialize( string name, ref string s );
	public abstract bool Serialize( string name, ref float f );
	public abstract bool Serialize( string name, ref int i );
	public abstract bool Serialize( string name, ref long i );
	public abstract bool Serialize( string name, ref JSONObject jso );

	/// <summary>
	/// Source or target of every Serialize call; the constructors that take a JSONObject replace
	/// this freshly created instance with the caller's, so fields are written into and read from
	/// that same object.
	/// </summary>
	public JSONObject m_jsObj = new JSONObject();
	
	protected GUtJsSerializer()
	{}	
	
	/// <summary>
	/// bWrite true gives a writer and false a reader; in both cases jso becomes m_jsObj.
	/// </summary>
	public static GUtJsSerializer Make( JSONObject jso, bool bWrite )
	{
		if( bWrite )
		{
			return new GUtJsSerializeWrite( jso );
		}
		else
		{
			return new GUtJsSerializeRead( jso );

		}
	}

};


	public class GUtJsSerializeWrite : GUtJsSerializer
	{
			
	/// <summary>
	/// Keeps the empty JSONObject from the field initializer, so written fields end up in a new
	/// object reachable through m_jsObj.
	/// </summary>
	public GUtJsSerializeWrite()
	{
	}
		

	public GUtJsSerializeWrite( JSONObject jso )
	{
		m_jsObj = jso;
	}

	public override bool WriteMode()
	{
		return true;
	}

	/// <summary>
	/// Each write overload adds the value under name and returns true; the ref argument is only
	/// read, never changed.
	/// </summary>
	public override bool Serialize( string name, ref bool b )
	{
		m_jsObj.AddField( name, b );
		return true;
	}

	public override bool Serialize( string name, ref string s )
	{
		m_jsObj.AddField( name, s );
		return true;
	}

	public override bool Serialize( string name, ref float f )
	{
		m_jsObj.AddField( name, f );
		return true;
	}

	public override bool Serialize( string name, ref int i )
	{
		m_jsObj.AddField( name, i );
		return true;
	}
		
	/// <summary>
	/// Passes the long to AddField as it is, so the field holds a number.
	/// </summary>
	public override bool Serialize( string name, ref long i )
	{
		m_jsObj.AddField( name, i );
		return true;
	}
		

	public override bool Serialize( string name, ref JSONObject jso )
	{
		m_jsObj.AddField( name, jso );
		return true;
	}

};


	public class GUtJsSerializeRead : GUtJsSerializer
	{
		public GUtJsSerializeRead()
		{
		}

		public GUtJsSerializeRead( JSONObject jso )
		{
			m_jsObj = jso;
		}



		/// <summary>
		/// Writes each byte as two uppercase hex digits, e.g. {0x0A, 0xFF} gives "0AFF"; a null
		/// array gives an empty string.
		/// </summary>
		public static string ByteToHexString( byte[] bdata )
		{
			string hexString = string.Empty;

			if( bdata != null )
			{
				System.Text.StringBuilder strB = new System.Text.StringBuilder();
				
				for( int i = 0; i < bdata.Length; i++ )
				{
					strB.Append( bdata[i].ToString("X2") );
				}
				
				hexString = strB.ToString();
			}
			return hexString;
		}


		/// <summary>
		/// Hex of the UTF-8 bytes of s, e.g. "AB" gives "4142".
		/// </summary>
		public static string UTF8HexEncode( string s )
		{
			string encodeStr = ByteToHexString( System.Text.Encoding.UTF8.GetBytes(s) );

			return encodeStr;
		}

		/// <summary>
		/// Reverses UTF8HexEncode: characters are collected in pairs and, at each odd index, the
		/// pair is parsed as base 16 into byte index/2. For "4142", index 1 stores 0x41 in byte 0
		/// and index 3 stores 0x42 in byte 1, which decodes to "AB". If decoding the bytes throws,
		/// a message goes to the console and an empty string is returned.
		/// </summary>
		public static string HexUTF8Decode( string s )
		{
			byte[] vBytes = new byte[s.Length/2];

			int index = 0;
			string shex = string.Empty;
			char c;

			foreach( char hc in s )
			{
				c = hc;

				shex += c;

				if( index % 2 == 1 )
				{
					vBytes[ index/2 ] = System.Convert.ToByte( shex, 16 );

					shex = string.Empty;
				}

				index++;
			}

			string retStr = string.Empty;
			try
			{
				retStr = System.Text.Encoding.UTF8.GetString( vBytes );
			}
			catch( System.Exception )
			{
				System.Console.WriteLine( string.Format( "HexUTF8Decode try decode string '{0}' fail", s ) );
			}


			return retStr;
		}

		public override bool WriteMode()
		{
			return false;
		}

	/// <summary>
	/// Each read overload returns false and leaves the ref argument unchanged when the field is
	/// missing, when the field's own bool conversion yields false, or when its JSON type differs
	/// from the one asked for; only otherwise is the value copied and true returned.
	/// </summary>
	public override bool Serialize( string name, ref bool b )
	{
		if( m_jsObj.HasField( name ) == false )
			return false;

		JSONObject jsField = m_jsObj.GetField( name );

		if( (bool)jsField == false )
			return false;

		if( jsField.type != JSONObject.Type.BOOL )
			return false;

		b = jsField.b;

		return true;
	}
		
	public override bool Serialize( string name, ref string s )
	{
		if( m_jsObj.HasField( name ) == false )
			return false;
		
		JSONObject jsField = m_jsObj.GetField( name );
		
		if( (bool)jsField == false )
			return false;
		
		if( jsField.type != JSONObject.Type.STRING )
			return false;
		
		s = jsField.str;
		
		return true;
	}

	public override bool Serialize( string name, ref float f )
	{
		if( m_jsObj.HasField( name ) == false )
			return false;
		
		JSONObject jsField = m_jsObj.GetField( name );
		
		if( (bool)jsField == false )
			return false;
		
		if( jsField.type != JSONObject.Type.NUMBER )
			return false;
		
		f = (float)jsField.n;
		
		return true;
	}

	public override bool Serialize( string name, ref int i )
	{
		if( m_jsObj.HasField( name ) == false )
			return false;
		
		JSONObject jsField = m_jsObj.GetField( name );
		
		if( (bool)jsField == false )
			return false;
		
		if( jsField.type != JSONObject.Type.NUMBER )
			return false;
		
		i = (int)jsField.n;
		
		return true;
	}
		
	public override bool Serialize( string name, ref long i )
	{
		if( m_jsObj.HasField( name ) == false )
			return false;
		
		JSONObject jsField = m_jsObj.GetField( name );
		
		if( (bool)jsField == false )
			return false;
		
		if( jsField.type != JSONObject.Type.NUMBER )
			return false;
		
		i = (long)jsField.n;
		
		return true;
	}
		
	
	public override bool Serialize( string name, ref JSONObject jso )
	{
		if( m_jsObj.HasField( name ) == false )
			return false;
		
		JSONObject jsField = m_jsObj.GetField( name );
		
		if( (bool)jsField == false )
			return false;
		
		// Objects and arrays both qualify, and the field's own instance is assigned, so changes
		// made through jso show up inside m_jsObj.
		if( jsField.type != JSONObject.Type.OBJECT && jsField.type != JSONObject.Type.ARRAY )
			return false;
		
		jso = jsField;
		
		return true;
	}
	
		/// <summary>
		/// Returns def whenever Serialize fails, e.g. for a missing field or one holding a string.
		/// </summary>
		public int ReadInteger( string name, int def )
		{
			int val = 0;
			if( Serialize( name, ref val ) )
				return val;

			return def;
		}

		public long ReadLong( string name, long def )
		{
			long val = 0;
			if( Serialize( name, ref val ) )
				return val;
			
			return def;
		}

		public string ReadString( string name, string def )
		{
			string val = string.Empty;
			if( Serialize( name, ref val ) )
				return val;

			return def;

		}

		public float ReadFloat( string name, float def )
		{
			float val = 0;
			if( Serialize( name, ref val ) )
				return val;

			return def;
		}


		/// <summary>
		/// Takes no fallback: when the field is missing or is neither object nor array, the empty
		/// JSONObject created here is returned.
		/// </summary>
		public JSONObject ReadObject( string name )
		{
			JSONObject jsVal = new JSONObject();
			this.Serialize( name, ref jsVal );
			return jsVal;
		}
	};
	


}
