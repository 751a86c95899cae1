namespace Mvvm
{
    public static class InjectorExtensions
    {
        /// <summary>
        /// The first export of type T, or null; the same as Injector.GetFirst.
        /// </summary>
        public static T Resolve<T>(this object self) where T : class
        {
            return Injector.GetFirst<T>();
        }
    }
}
