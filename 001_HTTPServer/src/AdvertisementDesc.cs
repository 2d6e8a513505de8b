/*
 * Holds one advertisement: its id, end time, target link, localized title and description, texture
 * link, an optional loaded texture and a screen rectangle. CreateFromDictionary builds an instance
 * from two parsed dictionaries, one with language-independent fields and one with localized text,
 * and rejects the whole entry when any field is missing. IsValid checks expiry against the local
 * clock, and IsRectZero checks whether all four rectangle values are zero.
 */
using System;
using UnityEngine;

public class AdvertisementDesc 
{
#region Public interface
	
	#region Ctor
	
	public AdvertisementDesc ()
	{ }
	
	public AdvertisementDesc (int advertisementId) {
		AdvertisementId = advertisementId;
	}
	
	#endregion
	
	/// <summary>
	/// Reads id, end_time and link from baseDictionary, then title, description and texture_link
	/// from langDictionary, then rect_x, rect_y, rect_width and rect_height from baseDictionary.
	/// The first failed lookup returns null, so callers get either a fully filled description or
	/// nothing. The texture is never set here.
	/// </summary>
	public static AdvertisementDesc CreateFromDictionary( System.Collections.IDictionary baseDictionary, 
		                                                  System.Collections.IDictionary langDictionary ) {
		AdvertisementDesc desc = new AdvertisementDesc();
		
		int id = 0;
		if( baseDictionary.GetInt( "advertisement_id", out id, true ) == false ) 
		{
			return null;
		}
		desc.m_id = id;
		
		DateTime endTime = new DateTime(0);
		if( !baseDictionary.GetDateTime( "end_time", out endTime, true ) ) 
		{
			return null;
		}
		
		desc.EndTime = endTime;
		string value = string.Empty;
		if( baseDictionary.GetString( "link", out value, true ) == false ) 
		{
			return null;
		}
		
		desc.m_link = value;

		if( langDictionary.GetString( "title",  out value, true ) == false ) 
		{
			return null;		
		}
		desc.LocalizedTitle = value;
		
		if( langDictionary.GetString( "description", out value, true ) == false ) 
		{
			return null;
		}
		
		desc.LocalizedDescription = value;
		
		if( langDictionary.GetString( "texture_link",  out value, true ) == false ) 
		{
			return null;
		}

		desc.m_linkToTexture = value;
		
        Rect rect = new Rect();
        float rectValue = 0.0f;
        // rectValue is passed by ref and reused for all four values; each successful lookup
        // overwrites it before it is copied into rect.
        if ( baseDictionary.GetSingle("rect_x", ref rectValue, true) == false) {
            return null;
        }
        
        rect.x = rectValue;
        
        if ( baseDictionary.GetSingle("rect_y", ref rectValue, true) == false) {
            return null;
        }
        
        rect.y = rectValue;
        
        if ( baseDictionary.GetSingle("rect_width", ref rectValue, true) == false) {
            return null;
        }

         rect.width = rectValue;
         
        if ( baseDictionary.GetSingle("rect_height", ref rectValue, true) == false) {
            return null;
        }

        rect.height = rectValue;      
        
        desc.Rect = rect;
		
		return desc;
	}
	
	/// <summary>
	/// Compares against local DateTime.Now, so it returns false once the end time is strictly in
	/// the past. An instance built with a constructor and no EndTime keeps DateTime.MinValue and is
	/// therefore never valid.
	/// </summary>
	public bool IsValid() {
		if( m_endTime < DateTime.Now ) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Uses exact float comparison, so a rectangle of (0, 0, 0, 0.001) counts as non-zero. A Rect
	/// that was never assigned keeps the default all-zero value and returns true.
	/// </summary>
	public bool IsRectZero() {
		return Rect.x == 0.0f && Rect.y == 0.0f && Rect.width == 0.0f && Rect.height == 0.0f;
	}
#endregion

#region Public properties

    public string LocalizedTitle {
		get;
		set;
	}
	
	public string LocalizedDescription {
		get;
		set;
	}
	
	public DateTime EndTime {
		get {
			return m_endTime;
		}
		set {
			m_endTime = value;
		}
	}

	public int AdvertisementId {
		get {
			return m_id;
		} 
		private set {
			m_id = value;
		}
	}
	
	public string LinkToResource {
		get {
			return m_link;
		}
		set {
			m_link = value;
		}
	}
	
	public string LinkToTexture {
		get {
			return m_linkToTexture;
		}
		private set {
			m_linkToTexture = value;
		}
	}
	
	/// <summary>
	/// Not filled by CreateFromDictionary; it stays null until a caller assigns a texture.
	/// </summary>
	public Texture2D AdvertisementTexture {
		get {
			return m_texture;
		}
		set {
			m_texture = value;
		}
	}

    public Rect Rect {
        get {
            return m_rect;
        }
        set {
            m_rect = value;
        }
    }
	
	#endregion
	
#region Private members

	private int m_id;
	private DateTime m_endTime = new DateTime();
	private string m_link;
	private string m_linkToTexture;
	private Texture2D m_texture;
    private Rect m_rect = new Rect();
	#endregion
}
