// Stand-in for the game's own classes: the methods whose text the plug-in patches, the keyword
// colours, and the asset types whose string fields it translates.
using System.Globalization;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;

namespace Stats
{
    public static class StatDescriptionUtility
    {
        /// <summary>
        /// Fills the value into the "{0}" of the description.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FillInDescriptionValues(string description, float value)
        {
            return description?.Replace("{0}", value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Fills the stack count into the "{0}" of a status effect's description.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FillInDescriptionValuesForStatusEffect(string description, int stacks)
        {
            return description?.Replace("{0}", stacks.ToString(CultureInfo.InvariantCulture));
        }
    }

    public class SimpleStat : ScriptableObject
    {
        public string activeDescription;
        public string informativeDescription;
    }
}

namespace Stats.Dynamic_Stats
{
    public class DynamicStat : ScriptableObject
    {
        public string activeDescription;
        public string informativeDescription;
    }
}

namespace UI.Text
{
    /// <summary>
    /// The game's wrapper that writes text into one TMP_Text.
    /// </summary>
    public class TextMeshProxy
    {
        public TextMeshProxy(TMP_Text target)
        {
            Target = target;
        }

        public TMP_Text Target { get; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetText(string text)
        {
            Target.text = text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddText(string text)
        {
            Target.text += text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyColorToText(string text, Color color)
        {
            Target.text = $"<color=#{(int)(color.r * 255):X2}{(int)(color.g * 255):X2}{(int)(color.b * 255):X2}>{text}</color>";
        }
    }

    /// <summary>
    /// Keywords that the game colours in text, by their colour.
    /// </summary>
    public static class KeyTags
    {
        public static Il2CppSystem.Collections.Generic.Dictionary<string, Color> Dictionary;

        public static void LoadDynamicKeyTags()
        {
            Dictionary ??= new Il2CppSystem.Collections.Generic.Dictionary<string, Color>();
        }
    }
}

namespace Weapons
{
    public class Weapon : ScriptableObject { public string weaponName; }
}

namespace Weapons.Weapon_Enchantments
{
    public class WeaponEnchantment : ScriptableObject { public string prefix; }
}

namespace Combat.Equipment
{
    public class Equipment : ScriptableObject { public string itemName, description; }

    public class SetBonus : ScriptableObject { public string setName, description; }
}

namespace Items.Consumables
{
    public class Consumable : ScriptableObject { public string itemName, description; }
}

namespace Traits
{
    public class Trait : ScriptableObject { public string traitName, description; }
}

namespace Player
{
    public class PlayerClass : ScriptableObject { public string description; }
}

namespace Player.Player_Class_Ability
{
    public class ClassAbility : ScriptableObject { public string title, description; }

    public class DoppelgangerForm : ScriptableObject { public string description; }
}

namespace Player.Collection_Items
{
    public class CollectionItem : ScriptableObject { public string title, description; }
}

namespace World_Progression
{
    public class WorldObjective : ScriptableObject { public string title, mainDescription, conditionDescription, effectDescription, unlockMessage; }
}

namespace Meta_Perk_Tree.System
{
    public class MetaPerk : ScriptableObject { public string description; }
}

namespace Gifts
{
    public class Gift : ScriptableObject { public string giftName, description; }
}

namespace Rewards
{
    public class Reward : ScriptableObject { public string title, description; }
}

namespace Shops
{
    public class PickupOffer : ScriptableObject { public string title, description; }
}

namespace Cinder_System
{
    public class CinderModifier : ScriptableObject { public string title, description; }
}

namespace Dungeon_Generation
{
    public class FloorConfig : ScriptableObject { public string floorTitle; }

    public class RoomConfig : ScriptableObject { public string shopDescription, blacksmithName; }
}

namespace Combat.Status_Effects.Abstract_Status_Effects
{
    public abstract class StatusEffect : ScriptableObject { public string displayName, worldTextOnApply; }
}

namespace Combat.Status_Effects
{
    using Abstract_Status_Effects;

    public class DurationBasedBuffDebuffStatusEffect : StatusEffect { public string activeDescription, informativeDescription; }

    public class PermanentBuffDebuffStatusEffect : StatusEffect { public string activeDescription, informativeDescription, durationDescription; }

    public class PermanentPlayerEffectStatusEffect : StatusEffect { public string description, durationDescription; }

    public class RoomBasedBuffDebuffStatusEffect : StatusEffect { public string activeDescription, informativeDescription; }

    public class RoomBasedPlayerEffectStatusEffect : StatusEffect { public string description; }

    public class StackAbleBuffDebuffStatusEffect : StatusEffect { public string activeDescription, informativeDescription; }

    public class StackAblePermanentBuffDebuffStatusEffect : StatusEffect { public string activeDescription, informativeDescription, durationDescription, onRemoveWorldText; }
}

namespace Effect_System.Trigger_System
{
    public class Trigger : ScriptableObject { public string description; }
}

namespace Effect_System.Effects
{
    public class AttributeStatEffect : ScriptableObject { public string activeDescription, informativeDescription, characterPanelLabel; }

    public class SimpleDescriptionEffect : ScriptableObject { public string description; }

    public class DummyDescriptionEffect : ScriptableObject { public string activeDescription, informativeDescription; }

    public class ConditionalEffect : ScriptableObject { public string description; }

    public class StatConversionEffect : ScriptableObject { public string description; }

    public class RegisterBonusBuffDebuffEffect : ScriptableObject { public string activeDescription, informativeDescription; }

    public class DamageInfusionEffect : ScriptableObject { public string metricDescription; }
}
