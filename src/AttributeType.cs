/// <summary>
/// Item attributes, named in the attriLib section of the map data.
/// </summary>
public enum AttributeType
{
    /// <summary>
    /// other is 0, the value an unset AttributeType has.
    /// </summary>
    other,
    /// <summary>
    /// The members number on in declaration order: forgeAtk is 1 and ExpPct is 6.
    /// </summary>
    forgeAtk, autoAtk, autoAtk2, energyPct, dissolvePct, ExpPct,
    generatePotion, copyItem, attack_unit_atk_value, attack_target_unit_atk_value,
    weapon_atk, arrow_atk, cloth_hp_max, defence, evade, speed, hp_add_per_second,
    suck_blood_pml, reflect_demage_pml, abyss_exp_bonus,
    add_steal_rate, add_drop_rate, add_shop_rate, add_abyss_wait_time, abyss_port_up, abyss_port_down,
    protect_from_hot, protect_from_cold, hot_poison_lv, cold_poison_lv,
    add_hot_exp_per_attack, add_cold_exp_per_attack, add_hot_exp_from_cloth_perXsec, add_cold_exp_from_cloth_perXsec,
    add_erosion_per_attack, erosion_poison_exp, erosion_add_protect_exp,
    fast_debuff_fade, hot_potion_cure_exp, cold_potion_cure_exp, potion_food_recover,
    add_atk_buff_exp, add_hp_generate_exp, add_abyss_exp_bonus_buff_exp, add_hpmax_buff_exp,
    /// <summary>
    /// evolve_equip is last, at 48. Inserting or moving a member renumbers every later one.
    /// </summary>
    fix_worst_equipment, never_fade, evolve_equip
}
