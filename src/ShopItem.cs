/*
 * Describes shop entries and indexes those sold through in-app purchase. The constructor files any
 * item with a non-empty purchase ID into a shared static dictionary keyed by that ID, so one ID
 * can map to several items. Subclasses add an IP group, and for characters derive it from the
 * character.
 */
using System.Collections.Generic;

public class ShopItem {

    /// <summary>
    /// Grows with every item constructed with a purchase ID; the first item for a key creates its
    /// list, and lists keep construction order.
    /// </summary>
    public static readonly Dictionary<string, List<ShopItem>> IAPItems = new Dictionary<string, List<ShopItem>>();

    public readonly string Name;
    public readonly string Description;
    public readonly int Cost; // In-game currency
    public readonly string IAPID; // In-app purchase
    public readonly object MetaData;

    public ShopItem( string _name, string _desc, int _cost, object _meta = null, string _iapID = "" ) {
        Name = _name;
        Description = _desc;
        Cost = _cost;
        IAPID = _iapID;
        MetaData = _meta;

        if( string.IsNullOrEmpty( IAPID ) == false ) {
            if( IAPItems.ContainsKey( IAPID ) == false ) {
                IAPItems.Add( IAPID, new List<ShopItem>() );
            }
            IAPItems[ IAPID ].Add( this );
        }
    }
}

public class IPShopItem : ShopItem {
    public readonly IntellectualProperty IP;

    public IPShopItem( string _name, string _desc, int _cost, IntellectualProperty _ip, object _meta = null, string _iapID = "" ) : base( _name, _desc, _cost, _meta, _iapID ) {
        IP = _ip;
    }
}

public class CharacterShopItem : IPShopItem {
    public readonly Character Character;

    /// <summary>
    /// MetaData receives the display name here. The IP group is computed from the character inside
    /// the base() argument list, which works because GetIPForCharacter is static.
    /// </summary>
    public CharacterShopItem( string _name, string _desc, int _cost, Character _char, object _meta = null, string _iapID = "" ) : base( _name, _desc, _cost, GetIPForCharacter( _char ), _name, _iapID ) {
        Character = _char;
    }

    /// <summary>
    /// Maps each character to its group by explicit membership checks; any other character value
    /// falls back to External.
    /// </summary>
    static public IntellectualProperty GetIPForCharacter( Character _char ) {
        if( _char == Character.Grizz || _char == Character.IceBear || _char == Character.Panda ) {
            return IntellectualProperty.WeBareBears;
        }
        if( _char == Character.Gumball || _char == Character.Darwin || _char == Character.Anais || _char == Character.Penny ) {
            return IntellectualProperty.Gumball;
        }
        if( _char == Character.XLR8 || _char == Character.Heatblast || _char == Character.FourArms || _char == Character.ShockRock ) {
            return IntellectualProperty.Ben10;
        }

        return IntellectualProperty.External;
	}
}
