namespace EldeTo.Login
{
    // Delegates -----------------------------------------------
    public delegate void ProfileUpdated();
}
