namespace RensaBex.Models.Db;

/// <summary>
/// Steps follow a category's life in order, from Created to Closed.
/// </summary>
public enum CategoryStatus
{
    Created,   // CSV yüklendi
    Loaded,    // kura çekildi
    Drawn,     // kura tamam, maç üretildi
    Running,   // maçlar başladı
    Finished,  // tüm maçlar bitti, podium hesaplandı
    Closed,    // arşivlendi (düzenleme kilitli)
}
