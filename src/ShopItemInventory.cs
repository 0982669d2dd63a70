/*
 * Holds the fixed shop catalogue as static arrays of ShopItem and its subclasses, built once when
 * the class is first used. Every ShopItem constructor registers items that carry a purchase ID, so
 * building these arrays is also what fills ShopItem.IAPItems. All outfits land under one ID, the
 * paid hats under another, and each gear item under its own. Callers read the public arrays
 * directly or filter outfits by character.
 */
using System.Linq;

/// <summary>
/// Static fields initialise in the order written, so outfits, characters, hats, gear and perks are
/// created in that sequence, and the IAPItems lists keep that order.
/// </summary>
public static class ShopItemInventory {

    /// <summary>
    /// Key under which all eleven outfit entries register in ShopItem.IAPItems, so looking it up
    /// returns the whole outfit list.
    /// </summary>
    public const string AllOutfitsID = "com.turner.partydash.alloutfits";
    /// <summary>
    /// Key shared by the five hats priced at -1; looking it up in ShopItem.IAPItems returns those
    /// five in array order. The other hats pass no ID and are not registered.
    /// </summary>
    public const string HatPackID = "com.turner.partydash.hatpack";

    /// <summary>
    /// One outfit per character, each costing 1500 and tagged with AllOutfitsID. CharacterShopItem
    /// derives the IP group from the character and sets MetaData to the outfit name. The array is
    /// private, so it is reached only through GetOutfitsForCharacter and IAPItems.
    /// </summary>
    static readonly CharacterShopItem[] outfitItem = new CharacterShopItem[] {
        new CharacterShopItem( "Jean Jacket", string.Empty, 1500, Character.Grizz, null, AllOutfitsID ),
        new CharacterShopItem( "Pageant Queen", string.Empty, 1500, Character.IceBear, null, AllOutfitsID ),
        new CharacterShopItem( "Miki-Chan", string.Empty, 1500, Character.Panda, null, AllOutfitsID ),
        new CharacterShopItem( "Prince", string.Empty, 1500, Character.Gumball, null, AllOutfitsID ),
        new CharacterShopItem( "Apocalypse", string.Empty, 1500, Character.Darwin, null, AllOutfitsID ),
        new CharacterShopItem( "Joyful Burger", string.Empty, 1500, Character.Anais, null, AllOutfitsID ),
        new CharacterShopItem( "Cheerleader", string.Empty, 1500, Character.Penny, null, AllOutfitsID ),
        new CharacterShopItem( "Wrestler", string.Empty, 1500, Character.FourArms, null, AllOutfitsID ),
        new CharacterShopItem( "Luau", string.Empty, 1500, Character.Heatblast, null, AllOutfitsID ),
        new CharacterShopItem( "Rollerblader", string.Empty, 1500, Character.XLR8, null, AllOutfitsID ),
        new CharacterShopItem( "Outlaw", string.Empty, 1500, Character.ShockRock, null, AllOutfitsID )
    };

	/// <summary>
	/// Linear filter that returns a new array on each call, so the stored array can't be reordered
	/// or replaced through it. With one outfit per character the result has length one; a character
	/// with no outfit yields an empty array, not null.
	/// </summary>
	public static CharacterShopItem[] GetOutfitsForCharacter( Character _character ) {
		return outfitItem.Where( i => i.Character == _character ).ToArray();
	}

	/// <summary>
	/// Playable characters with their unlock prices, such as 500 for the three cheapest and 2500
	/// for the last entry. None passes a purchase ID, so the default empty string keeps them out of
	/// IAPItems.
	/// </summary>
	public static readonly CharacterShopItem[] Characters = new CharacterShopItem[] {
        new CharacterShopItem( "Grizz", string.Empty, 500, Character.Grizz ),
        new CharacterShopItem( "Ice Bear", string.Empty, 1000, Character.IceBear ),
        new CharacterShopItem( "Panda", string.Empty, 1000, Character.Panda ),
        new CharacterShopItem( "Gumball", string.Empty, 1000, Character.Gumball ),
        new CharacterShopItem( "Darwin", string.Empty, 1000, Character.Darwin ),
        new CharacterShopItem( "Anais", string.Empty, 1000, Character.Anais ),
        new CharacterShopItem( "Penny", string.Empty, 500, Character.Penny ),
        new CharacterShopItem( "Four Arms", string.Empty, 1500, Character.FourArms ),
        new CharacterShopItem( "Heatblast", string.Empty, 1000, Character.Heatblast ),
        new CharacterShopItem( "XLR8", string.Empty, 500, Character.XLR8 ),
        new CharacterShopItem( "Shock Rock", string.Empty, 2500, Character.ShockRock )
    };

    /// <summary>
    /// Hats, each with a hand-set IP group rather than one from GetIPForCharacter, and its Hat enum
    /// value as MetaData, so a caller can cast MetaData back to Hat. Prices are 150 for the first
    /// twenty-one entries and 250 for the next four. The final five are priced -1 and are the only
    /// hats tagged with HatPackID.
    /// </summary>
    public static readonly IPShopItem[] HatItems = new IPShopItem[] {

        new IPShopItem( "Blossom's Bow", string.Empty, 150, IntellectualProperty.External, Hat.BlossomBow ),
        new IPShopItem( "Uncle Grandpa's Beanie", string.Empty, 150, IntellectualProperty.External, Hat.UncleGrandpa ),
        new IPShopItem( "Balloons", string.Empty, 150, IntellectualProperty.WeBareBears, Hat.Balloons ),
        new IPShopItem( "PB's Tiara", string.Empty, 150, IntellectualProperty.External, Hat.PBTiara ),
        new IPShopItem( "Bunny Ears", string.Empty, 150, IntellectualProperty.Gumball, Hat.BunnyEars ),
        new IPShopItem( "Sailor Hat", string.Empty, 150, IntellectualProperty.Ben10, Hat.SailorHat ),
        new IPShopItem( "Shark", string.Empty, 150, IntellectualProperty.Gumball, Hat.SharkHat ),
        new IPShopItem( "Bloo Helmet", string.Empty, 150, IntellectualProperty.External, Hat.BlooHelmet ),
        new IPShopItem( "Octopus", string.Empty, 150, IntellectualProperty.WeBareBears, Hat.Octopus ),
        new IPShopItem( "Baseball Cap", string.Empty, 150, IntellectualProperty.Ben10, Hat.BaseballCap ),
        new IPShopItem( "Top Hat", string.Empty, 150, IntellectualProperty.WeBareBears, Hat.TopHat ),
        new IPShopItem( "Cowboy Hat", string.Empty, 150, IntellectualProperty.Ben10, Hat.CowboyHat ),
        new IPShopItem( "Pink Feather", string.Empty, 150, IntellectualProperty.Gumball, Hat.PinkFeather ),
        new IPShopItem( "Sombrero", string.Empty, 150, IntellectualProperty.WeBareBears, Hat.Sombrero ),
        new IPShopItem( "Farmer Hat", string.Empty, 150, IntellectualProperty.Gumball, Hat.Farmer ),
        new IPShopItem( "Viking", string.Empty, 150, IntellectualProperty.Ben10, Hat.Viking ),
        new IPShopItem( "Pirate", string.Empty, 150, IntellectualProperty.Ben10, Hat.Pirate ),
        new IPShopItem( "Disco Helmet", string.Empty, 150, IntellectualProperty.WeBareBears, Hat.DiscoHelmet ),
        new IPShopItem( "Dictator Darwin", string.Empty, 150, IntellectualProperty.Gumball, Hat.Dictator ),
        new IPShopItem( "Cheese", string.Empty, 150, IntellectualProperty.External, Hat.Cheese ),
        new IPShopItem( "Donut", string.Empty, 150, IntellectualProperty.WeBareBears, Hat.Donut ),
        new IPShopItem( "Mojo Helmet", string.Empty, 250, IntellectualProperty.External, Hat.MojoHelmet ),
        new IPShopItem( "Supa-Fly Gumball", string.Empty, 250, IntellectualProperty.Gumball, Hat.SupaFly ),
        new IPShopItem( "Bobby", string.Empty, 250, IntellectualProperty.Ben10, Hat.Bobby ),
        new IPShopItem( "Cookie Cat", string.Empty, 250, IntellectualProperty.External, Hat.CookieCat ),
        new IPShopItem( "Birthday Crown", string.Empty, -1, IntellectualProperty.External, Hat.PearlsCrown, HatPackID ),
        new IPShopItem( "Rainbow Horn", string.Empty, -1, IntellectualProperty.External, Hat.RainbowUnicornHorn, HatPackID ),
        new IPShopItem( "Ed Plunger", string.Empty, -1, IntellectualProperty.External, Hat.EdPlunger, HatPackID ),
        new IPShopItem( "Aku Horns", string.Empty, -1, IntellectualProperty.External, Hat.AkuHorns, HatPackID ),
        new IPShopItem( "Knight", string.Empty, -1, IntellectualProperty.External, Hat.Knight, HatPackID )
    };

    /// <summary>
    /// Gear items carry their Gear enum value as MetaData and each has its own purchase ID, so each
    /// forms a one-item list in IAPItems alongside an in-game cost of 100. Descriptions are built
    /// with string.Format at initialization; for example, the first reads "Dash 1.7x normal
    /// distance." The numbers are literals typed here, so a tuning change needs the text edited
    /// too. Formatting follows the current culture, so a decimal may print with a comma.
    /// </summary>
    public static readonly ShopItem[] GearItems = new ShopItem[] {
        new ShopItem( "Wings", string.Format( "Dash {0}x normal distance.", 1.7f ), 100, Gear.Wings, "com.turner.partydash.wings" ),
        new ShopItem( "Ice Wand", string.Format( "Freezes enemies in breakable ice blocks when they're defeated. Dash {0}% faster.", 50f ), 100, Gear.IceWand, "com.turner.partydash.icewand" ),
        new ShopItem( "Anvil", "Deal damage to enemies when landing and have more control on conveyor belts.", 100, Gear.Anvil, "com.turner.partydash.anvil" ),
        new ShopItem( "Paintball Gun", "Shoots a spray of paintballs at the start of your dash. Great for ranged attacks and hitting faraway switches.", 100, Gear.PaintballGun, "com.turner.partydash.paintball" ),
        new ShopItem( "Hammer", "Dashes deal more damage and can destroy brick walls.", 100, Gear.Hammer, "com.turner.partydash.hammer" ),
        new ShopItem( "Shield Generator", string.Format( "Makes a shield that prevents one hit. Regenerates after {0} seconds.", 120f ), 100, Gear.Shield, "com.turner.partydash.shieldgenerator" )
    };

    /// <summary>
    /// Perks carry a Perk enum value as MetaData, cost 100, 200 or 500 and have no purchase ID, so
    /// none enter IAPItems. Percentages are written as fractions and shown through
    /// Mathf.RoundToInt(x * 100): 0.2f gives 20, so the second entry reads "20% move speed increase
    /// for 1 second after dashing.", and 0.03f gives 3. Rounding keeps a float product that lands
    /// just off a whole number from printing decimals. Display names don't always match enum names;
    /// for example, Joust uses Perk.Tipper.
    /// </summary>
    public static readonly ShopItem[] PerkItems = new ShopItem[] {
        new ShopItem( "First Aid", "Immediately gain a heart back.", 100, Perk.FirstAid ),
        new ShopItem( "Afterburner", string.Format( "{0}% move speed increase for {1} second after dashing.", UnityEngine.Mathf.RoundToInt( 0.2f * 100 ), 1f ), 100, Perk.AfterBurner ),
        new ShopItem( "Sneak Attack", string.Format( "Deal {0}% bonus damage to enemies if you hit them before they see you.", UnityEngine.Mathf.RoundToInt( 0.15f * 100 ) ), 100, Perk.SneakAttack ),
        new ShopItem( "Rebounder", "Hitting an enemy out of a rebound counts towards your combo meter.", 100, Perk.Rebounder ),
        new ShopItem( "Healthcare", string.Format( "{0}% chance to get a heart back when you pick up a coin.", UnityEngine.Mathf.RoundToInt( 0.03f * 100 ) ), 100, Perk.Healthcare ),
        new ShopItem( "Insta-Combo", "Instantly fill your combo meter.", 100, Perk.InstaCombo ),
        new ShopItem( "Pickpocket", string.Format( "Enemies have a {0}% chance of dropping coins when destroyed.", UnityEngine.Mathf.RoundToInt( 0.3f * 100 ) ), 200, Perk.Pickpocket ),
        new ShopItem( "Halo", string.Format( "Losing final heart grants {0} seconds of invincibility and {1} hearts back.", 3f, 2 ), 200, Perk.Halo ),
        new ShopItem( "Decoy", "Leaves a decoy behind when you dash, distracting enemies for a short time.", 200, Perk.Decoy ),
        new ShopItem( "Double Dash", "Can dash twice quickly.", 200, Perk.DoubleDown ),
        new ShopItem( "Joust", string.Format( "The further through a dash you are when hitting an enemy, the more damage it deals. The first {0}% of the dash deals base damage.", UnityEngine.Mathf.RoundToInt( 0.25f * 100 ) ), 200, Perk.Tipper ),
        new ShopItem( "Fall With Style", "Immune to enemies while falling.", 200, Perk.FallWithStyle ),
        new ShopItem( "Stun Dash", "Dashing over an enemy's head confuses it, freezing it in for a short time.", 200, Perk.Feint ),
        new ShopItem( "Slow Fall", "Fall slower for more control.", 200, Perk.ControlledFall ),
        new ShopItem( "Regroup", "After taking damage, you stay invincible longer than normal.", 200, Perk.Regroup ),
        new ShopItem( "Multi-Hit", "Hitting multiple enemies with a single dash counts towards your combo meter.", 200, Perk.MultiHit ),
        new ShopItem( "Combo-rama", "More enemies spawn than normal. Up the danger for more combos!", 200, Perk.QuidProQuo ),
        new ShopItem( "Collateral", "When broken, obstacles will shoot pieces off in many directions, dealing damage. Pieces from brick walls go further and deal more damage.", 200, Perk.Collateral ),
        new ShopItem( "Line of Fire", "Enemy knockback is bigger and faster, and deals damage to other enemies and obstacles.", 200, Perk.LineOfFire ),
        new ShopItem( "Hack", "Turrets drop coins when destroyed.", 200, Perk.Hack ),
        new ShopItem( "Quick Reflexes", string.Format( "Deal {0}% bonus damage to enemies hit within {1} seconds of landing on a new floor. Enemies killed in this way count double for combo meter.", UnityEngine.Mathf.RoundToInt( 0.2f * 100f ), 0.5f ), 200, Perk.QuickReflexes ),
        new ShopItem( "Pawn Shop", "Give up your Gear for the remainder of the run to regain full health.", 500, Perk.PawnShop ),
        new ShopItem( "Lifeblood", string.Format( "Regenerate a heart every {0} seconds.", 100f ), 500, Perk.HealthRegen ),
        new ShopItem( "Gold Digger", "Obstacles can drop coins. Brick walls drop lots of coins.", 500, Perk.GoldDigger ),
        new ShopItem( "Bomb Punch", "Enemies explode when destroyed, damaging nearby enemies and obstacles.", 500, Perk.BombPunch ),
        new ShopItem( "Aggressive Funds", "Dashing into coins doubles their value.", 500, Perk.AggressiveFunds ),
        new ShopItem( "Fangs", string.Format( "{0}% chance to gain a heart back from defeating an enemy.", UnityEngine.Mathf.RoundToInt( 0.05f * 100 ) ), 500, Perk.Fangs ),
        new ShopItem( "Frenzy", "Combo mode lasts longer.", 500, Perk.Frenzy ),
        new ShopItem( "Final Burn", "On final hit, player becomes invincible and goes into combo mode. The run continues until combo meter drains and combo mode ends.", 500, Perk.FinalBurn ),
        new ShopItem( "Return Fire", "Reflect projectiles by dashing into them.", 500, Perk.ReturnFire )
    };
}
