// Stand-in for Firebase's DependencyStatus: the outcome of FirebaseApp's dependency check.
namespace Firebase
{
    public enum DependencyStatus
    {
        Available
    }
}
