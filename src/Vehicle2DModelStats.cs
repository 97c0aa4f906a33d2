/// <summary>
/// The stats of one vehicle's model.
/// </summary>
public class Vehicle2DModelStats
{
    private Vehicle2D vehicle;

    public Vehicle2DModelStats(Vehicle2D vehicle)
    {
        this.vehicle = vehicle;
    }
}
