/*
 * Keeps paged views of bot messages, keyed by message id. A book splits a message's
 * AdvancedButtons with ChunkBy(10) and pairs those pages with the AdvancedText entries. Current
 * builds a new MessageData for the shown page, with a page counter in the text and back and next
 * buttons added to a copy of BaseButtons. Callers create or fetch a book with GetPageOrCreateBook,
 * Add or Update, move through it with page events, and drop it with RemoveMessageBook.
 */
using TorviNex.Commands.Messages;
using TorviNex.Types;
using TorviNex.Utils;
using System.Collections.Concurrent;
using System.Text;

namespace TorviNex.Commands.Managers;

public sealed class MessageBooksManager
{
    private readonly ConcurrentDictionary<int, MessageBook> _books;

    public MessageBooksManager() => _books = new();

    public MessageData GetPageOrCreateBook(int messageId, PageEvent pageEvent, MessageData messageData)
    {
        // When a book already exists, messageData is ignored and the stored book is paged. Only a
        // missing book is built from it, and a missing book with null data gives null.
        if (!_books.TryGetValue(messageId, out var book))
        {
            if (messageData == null) return null;

            book = new(messageData);
            _books.TryAdd(messageId, book);
        }

        // CURRENT_PAGE, and any other value, rebuilds the page without moving.
        return pageEvent switch
        {
            PageEvent.NEXT_PAGE => book.Next(),
            PageEvent.BACK_PAGE => book.Back(),
            _ => book.Current(),
        };
    }

    public void RemoveMessageBook(int messageId)
    {
        _books.TryRemove(messageId, out _);
    }

    /// <summary>
    /// Builds the first page of a throwaway book without storing it, so nothing remembers its
    /// paging state.
    /// </summary>
    public MessageData GetTempPage(MessageData messageData)
        => new MessageBook(messageData).Current();

    /// <summary>
    /// TryAdd keeps an existing book for the same id, unlike Update, which replaces that book's
    /// content.
    /// </summary>
    public void Add(int messageId, MessageData messageData)
        => _books.TryAdd(messageId, new MessageBook(messageData));

    public void Update(int messageid, MessageData messageData)
    {
        if (_books.TryGetValue(messageid, out var book))
        {
            book.Update(messageData);
            return;
        }

        book = new(messageData);
        _books.TryAdd(messageid, book);
    }

    /// <summary>
    /// Устанавливает текушую страницу в начальную позицию
    /// </summary>
    public void ResetPage(int messageId)
    {
        if (_books.TryGetValue(messageId, out var book))
            book.ResetPage();
    }

    public enum PageEvent
    {
        CURRENT_PAGE = 0,
        NEXT_PAGE,
        BACK_PAGE
    }
    private sealed class MessageBook
    {
        private int _currentPage;

        private MessageData _messageData;
        private List<List<List<Button>>> _pages;

        /// <summary>
        /// The book is as long as its longer part. For example, button data chunked into 3 pages
        /// with 2 AdvancedText entries gives 3 pages.
        /// </summary>
        public int CountPages()
        {
            if (_pages == null && _messageData.AdvancedText == null)
                return 0;

            return Math.
                Max(_pages?.Count ?? 0,
                _messageData.AdvancedText?.Count ?? 0);
        }

        public MessageBook(MessageData messageData)
        {
            this._currentPage = 0;
            this._messageData = messageData;
            _pages = messageData.Buttons.AdvancedButtons?.ChunkBy(10);
        }

        public MessageData Next()
        {
            _currentPage = _currentPage.IncrementRange(0, CountPages());
            return Current();
        }

        public MessageData Back()
        {
            _currentPage = _currentPage.DecrementRange(0, CountPages());
            return Current();
        }

        public MessageData Current()
        {
            var countPages = CountPages();

            return new()
            {
                BaseText = BuildText(countPages),
                Buttons = BuildButtons(countPages)
            };
        }

        public void ResetPage() => _currentPage = 0;

        /// <summary>
        /// Это ввешний метод используется лишь для обновления одной странички записи в книге...
        /// Так, что не стоит его использовать для обновления книги сообщений. Создавайте новую книгу!
        /// </summary>
        public void Update(MessageData messageData)
        {
            this._messageData = messageData;
            _pages = messageData.Buttons.AdvancedButtons?.ChunkBy(10);
            // Pulls the current page back to the last page that still exists, or to 0 when there
            // are none, so shrinking content keeps a valid index.
            this._currentPage = _currentPage.LimitRange(0, Math.Max(0, CountPages() - 1));
        }

        #region private

        private string BuildText(int pages)
        {
            StringBuilder builder = new(_messageData.BaseText);

            if(_messageData.AdvancedText != null)
                builder.Append("\n", _messageData.AdvancedText[_currentPage.LimitRange(0, _messageData.AdvancedText.Count - 1)]);

            // The page counter is shown only when there is more than one page.
            if (pages > 1)
                builder.Append("    ", ChatMessages.Monospace(ChatMessages.PageFrom(_currentPage + 1, pages)));

            return builder.ToString();
        }

        private ButtonsData BuildButtons(int pages)
        {
            var buttons = new ButtonsData()
            {
                ButtonsType = _messageData.Buttons.ButtonsType,
                BaseButtons = _messageData.Buttons.BaseButtons == null ? null : new(_messageData.Buttons.BaseButtons),
                AdvancedButtons = _pages?[_currentPage.LimitRange(0, _pages.Count - 1)]
            };

            // With a single page none of these branches apply, so no navigation buttons are added.
            if (_currentPage == 0 && pages > 1)
            {
                // Only next page button
                buttons.BaseButtons?.AddRange(BaseButtons.NextPage);
            }
            else if (_currentPage > 0 && _currentPage < pages - 1)
            {
                // Both buttons
                buttons.BaseButtons?.AddRange(BaseButtons.BackNextPage);
            }
            else if (_currentPage == pages - 1 && pages > 1)
            {
                // Only back page
                buttons.BaseButtons?.AddRange(BaseButtons.BackPage);
            }

            return buttons;
        }

        #endregion
    }
}
