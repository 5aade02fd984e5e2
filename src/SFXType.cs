/// <summary>
/// Sound effect names numbered in declared order: None is 0, Button is 5, Gameover_1 is 33.
/// Inserting a member renumbers every later one, so any value stored as a number would map
/// differently.
/// </summary>
public enum SFXType
{
    None,
    Achievement_unlock_extended,
    Billing,
    Ending_unlock,
    Book_News_flipping,
    Button,
    Gesture_drawing,
    Gesture_end,
    Gesture_failed,
    Gesture_success,
    Knock_1,
    Knock_2,
    Knock_3,
    Object_break,
    Object_fixed,
    Object_perfect,
    Talk_female,
    Talk_male_1,
    Talk_male_2,
    Window_open,
    Peel_tape,
    Lens_sound,
    Hammer,
    Alarm_clock,
    TypeWriter_1,
    TypeWriter_2,
    TypeWriter_3,
    TypeWriter_4,
    TypeWriter_5,
    TypeWriter_6,
    Coin_earned,
    Coin_lost,
    Victory,
    Gameover_1
}
