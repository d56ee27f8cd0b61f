namespace rentaLix.Model
{
    /// <summary>
    /// Role ids: User is the LoRa tag owner (31), Owner the cube owner (6).
    /// </summary>
    public enum Role
    {
        Owner = 6,
        User = 31
    }
}
