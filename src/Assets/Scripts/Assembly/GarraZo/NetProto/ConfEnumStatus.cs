// Status of the server's maintenance (the "maintain" table).
public enum ConfEnumStatus
{
    MAINTAIN_IN_PROGRESS = 1,
    MAINTAIN_ARILED_PROGRESS = 2,
}
