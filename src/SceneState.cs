/// <summary>
/// Which screen the scene shows and what it accepts (GameStatus.CurrentSceneState).
/// </summary>
public enum SceneState
{
    /// <summary>
    /// loading is 0 and the default value. The members number on in declaration order, so playing
    /// is 8.
    /// </summary>
    loading, loadingFailed, title, title_loadlist, transing, volume_setting,
    endinglist, endinglist_moreinfo,
    playing, playing_story, playing_chapter, playing_infopanel, playing_historySentences,
    playing_pause, playing_savelist, playing_loadlist,
    playing_stopchange_fight, playing_stopchange_bigskill, playing_stopchange_bigskill_scrshot_step1,
    playing_stopchange_bigskill_scrshot_step2, playing_stopchange_gameover,
    abyss_choose, abyss_choose_ui_setting, abyss_hero_choosed, abyss_transing,
    /// <summary>
    /// abyss_shop_sell is last, at 28.
    /// </summary>
    abyss_ranking_list, abyss_ranking_list_outside, abyss_shop_buy, abyss_shop_sell
}
