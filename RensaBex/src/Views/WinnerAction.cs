/*
 * Lists five actions: blue or red wins, reset, print, or the default None.
 */
namespace RensaBex.Views;

public enum WinnerAction { None, BlueWins, RedWins, Reset, Print }
