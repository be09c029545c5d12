/// <summary>
/// Analytics event ids for UmengHandle.Event; the member name is the event id.
/// </summary>
public enum UmengEvent
{
    coin_buy,
    exercise,
    exercise_end,
    exercise_enter,
    exercise_game_enter,
    exercise_return,
    guide_begin,
    guide_end,
    head_enter,
    Login_enter,
    mission_button,
    mission_enter,
    mission_out,
    prize_enter,
    teach,
    teach_return,
    teach_video_end,
    teach_zhishidian,
    video_button,
    world,
    world_city_enter,
    world_city_yemian,
    world_diy,
    world_diy_button,
    world_diy_page,
    world_return,
    world_unlock,
}
