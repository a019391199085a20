namespace LandeRo.Utils
{
    public enum ProfileSettingsCommand : byte
    {
        GET_PROFILE_REQUEST = 0,
        GET_PROFILE_RESPONSE = 1,
        UPDATE_PROFILE_REQUEST = 2,
        UPDATE_PROFILE_RESPONSE = 3,
    }
}
