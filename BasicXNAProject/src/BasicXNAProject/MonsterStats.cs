/*
 * Holds one monster's tuning values read through XML, plus two runtime values that are left out of
 * the file.
 */
using System.Xml.Serialization;


namespace BasicXNAProject
{
    public class MonsterStats
    {
        public string Name;
        public float MaxHealth;
        public float SwingTime;
        public float Damage;

        // time to reload between special attacks
        public float SpecialAbilityCoolTime;

        // how it lasts to perform particular ability
        public float SpecialAbilityLength;

        public float SpecialAbilityTweakScalar;

        public float IdleAnimSpeed;

        public float HorizontalTweak;
        public float VerticalTweak;

        /// <summary>
        /// XmlIgnore keeps these runtime values out of the XML, so they are not read from or
        /// written to the file.
        /// </summary>
        [XmlIgnore]
        public float mrHealth;
        [XmlIgnore]
        public float mrMana;

        // constructor
        public MonsterStats()
        {
        }

        // clone
        public MonsterStats ShallowCopy()
        {
            // Every field is a value type or a string, so the copy's health and mana change
            // without touching the original.
            return (MonsterStats)this.MemberwiseClone();
        }
    }
}
