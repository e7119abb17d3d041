/// <summary>
/// The stars counter bar: shows, hides and counts up stars won. Declared for the build; the
/// puzzle issue fills it.
/// </summary>
public class StarsBehaviour : NorvitiaMonoBehaviour
{
    public void Show()
    {
        throw new System.NotImplementedException();
    }

    public void Hide()
    {
        throw new System.NotImplementedException();
    }

    public void AddStars(int stars)
    {
        throw new System.NotImplementedException();
    }
}
