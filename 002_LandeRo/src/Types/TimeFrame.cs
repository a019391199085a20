namespace LandeRo.Types
{
    public enum TimeFrame
    {
        SEC1 = 1,
        SEC2 = 2,
        SEC3 = 3,
        SEC4 = 4,
        SEC5 = 5,
        SEC10 = 10,
        SEC15 = 15,
        SEC20 = 20,
        SEC25 = 25,
        SEC30 = 30,
        SEC35 = 35,
        SEC40 = 40,
        SEC45 = 45,
        SEC50 = 50,
        SEC55 = 55,
        MIN1 = 60,
        MIN3 = 180,
        MIN5 = 300,
        MIN15 = 900,
        MIN30 = 1800,
        MIN60 = 3600,
        DAY1 = 86400,
    }
}
