/*
 * Lists four card types, with Sporcu as the default zero value.
 */
namespace RensaBex.Models;

public enum CardType { Sporcu, Antrenor, Hakem, Yetkili }
