// Stand-in for the Telegram Bot API server: starts it on the address given by --urls.
using TelegramServer;

TelegramServerApp.Build(args).Run();
