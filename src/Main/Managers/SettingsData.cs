namespace Main.Managers
{
    /// <summary>
    /// The player's settings and progress that SettingsManager keeps in settings.ti. Fields that
    /// Default() does not set keep the values given here.
    /// </summary>
    class SettingsData
    {
        // The file format version; Load parses only version 1.
        public int version = 1;
        public int total_levels_number = 41;
        // The trial ends after this level while the level pack is locked. Level 20 is the last
        // one that unlocks a super attack, so the trial shows every unlock.
        public int total_demo_levels_number = 20;
        public int max_level;

        public bool music_on;
        public bool sound_on;
        public bool show_ads;
        public int showratemsg;

        public string name = "";
        // Empty until Default() makes one.
        public string GUID = "";
        public int coins;

        public int nuclear_attack;
        public int neutron_attack;
        public int asteroid_attack;
        public int virus_attack;
        public int freeze_attack;

        public bool asteroid_attack_locked;
        public bool freeze_attack_locked;
        public bool virus_attack_locked;
        public bool bh_attack_locked;
        public bool gf_attack_locked;
        public bool nuclear_attack_locked;
        public bool neutron_attack_locked;
        public bool freeze_weapon_locked;
        public bool virus_weapon_locked;
        public bool bt_attack_locked;
        public bool asteroid_attack_all_locked;
        public bool freeze_attack_all_locked;
        public bool virus_attack_all_locked;
        public bool level_pack_locked;

        public bool asteroid_attack_canuse;
        public bool freeze_attack_canuse;
        public bool virus_attack_canuse;
        public bool bh_attack_canuse;
        public bool gf_attack_canuse;
        public bool nuclear_attack_canuse;
        public bool neutron_attack_canuse;
        public bool freeze_weapon_canuse;
        public bool virus_weapon_canuse;
        public bool bt_attack_canuse;
        public bool asteroid_attack_all_canuse;
        public bool freeze_attack_all_canuse;
        public bool virus_attack_all_canuse;

        public Difficulty difficulty_level;
        public InputMethod input_method;
        public Language language;
    }
}
