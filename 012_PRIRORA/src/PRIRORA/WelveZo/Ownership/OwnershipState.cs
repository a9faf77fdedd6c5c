namespace PRIRORA.WelveZo.Ownership
{
    /// <summary>
    /// The local host's view of who owns a domain, as a local ownership state parameter presents it.
    /// </summary>
    public enum OwnershipState
    {
        NotOwned,
        OwnedByMe,
        OwnedBySomeoneElse,
        NotOwnable
    }
}
