namespace AIO_App.Helpers
{
    /// <summary>
    /// Live search: every text change runs the search bar's SearchCommand with the new text.
    /// </summary>
    public class TextChangedBehavior : Behavior<SearchBar>
    {
        protected override void OnAttachedTo(SearchBar bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(SearchBar bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            (sender as SearchBar).SearchCommand?.Execute(e.NewTextValue);
        }
    }
}
