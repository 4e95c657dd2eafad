/// <summary>
/// Countdown timer that UIController and UIHUD declare a field of; nothing is called on it.
/// </summary>
public class CountDown {
}
