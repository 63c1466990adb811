/*
 * A mutable struct that wraps one search state; as with any struct, the setter changes only the
 * copy it is called on.
 */
using Shifter.Models;

namespace Shifter.DependencyInterface
{
    public struct SearchInfo
    {
        SearchState _SearchState;

        public void SetSearchState(SearchState searchState)
        {
            _SearchState = searchState;
        }

        public SearchState GetSearchState()
        {
            return _SearchState;
        }
    }
}
