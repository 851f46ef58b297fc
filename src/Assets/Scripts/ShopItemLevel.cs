/// <summary>
/// Plain data for one upgrade level: price, unlock thresholds that default to 1, damage values and
/// star ratings.
/// </summary>
public class ShopItemLevel {

    public int price;
    public int number;
    public int unlockLevel = 1;
    public int unlockDay = 1;

    public int dmgInfantry;
    public int dmgVehicle;
    public float fireRate;
    public float dmgArea;

    public int starsInfantry;
    public int starsVehicle;

    public float val;

    public ShopItemLevel() { }

}
