namespace TorviNex.Types
{
    public interface IChatExchangeChannel
    {
        static string GetName(long chatId, string title)
        {
            return string.IsNullOrWhiteSpace(title) ? chatId.ToString() : title;
        }

        static string ChangeName(string name)
        {
            int separator = name.LastIndexOf('_');
            if (separator >= 0 && int.TryParse(name[(separator + 1)..], out int number))
                return $"{name[..separator]}_{number + 1}";

            return $"{name}_2";
        }
    }
}
