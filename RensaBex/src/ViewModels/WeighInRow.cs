/*
 * Holds one grid row: either a group header carrying only GroupLabel, or an athlete row with its
 * number, the source Athlete and display copies of its fields.
 */
using RensaBex.Models;

namespace RensaBex.ViewModels
{
    public class WeighInRow
    {
        public bool       IsGroupHeader { get; set; }
        public int        No            { get; set; }
        public Athlete?   Athlete       { get; set; }
        public string     GroupLabel    { get; set; } = "";
        public string AdSoyad  { get; set; } = "";
        public string Kulup    { get; set; } = "";
        public string Kategori { get; set; } = "";
        public string Siklet   { get; set; } = "";
        public string Imza     { get; set; } = "";
    }
}
