/*
 * Reflection helpers that call an IMapper's generic Map method with a type known only at run time.
 * Map(source, Type) returns a newly mapped object. Map(source, object) instead copies into an
 * existing target and returns that same target. Generic reference-type sequences are copied
 * element by element through ListCopy; anything else is copied member by member through
 * ObjectCopy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Reflection;

namespace WelleNo.Plugin
{
    public static class IMapperExtension
    {
        public static object Map(this IMapper mapper, object source, Type target)
        {
            if (mapper == null || source == null || target == null)
            {
                throw new ArgumentNullException("所有的参数都不能为空");
            }
            var mapperType = mapper.GetType();
            // Precondition: the mapper's runtime type has exactly one public method named Map,
            // generic in one type argument and taking the source; otherwise GetMethod or Invoke
            // fails.
            var mapMethod = mapperType.GetMethod("Map").MakeGenericMethod(target);

            return mapMethod.Invoke(mapper, new object[] { source });

        }

        public static object Map(this IMapper mapper, object source, object target)
        {
            if (mapper == null || source == null || target == null)
            {
                throw new ArgumentNullException("所有的参数都不能为空");
            }
            // IEnumerable<object> covariance only covers reference-type elements: a List<Foo> of
            // class instances goes to ListCopy, while a List<int> goes to ObjectCopy.
            if (source.GetType().IsGenericType && typeof(IEnumerable<object>).IsAssignableFrom(source.GetType()))
            {
                return ListCopy(mapper, source, target);
            }
            else
            {
                return ObjectCopy(mapper, source, target);
            }
        }

        private static object ObjectCopy(IMapper mapper, object source, object target)
        {
            var mapperType = mapper.GetType();
            var mapMethod = mapperType.GetMethod("Map").MakeGenericMethod(target.GetType());

            // The source is first mapped into a fresh instance of the target's type; its members
            // are then written onto target, so the caller's reference points at the updated
            // object.
            object sourceCopy = mapMethod.Invoke(mapper, new object[] { source });


            foreach (var item in sourceCopy.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
            {
                try
                {
                    item.SetValue(target, item.GetValue(sourceCopy));
                }
                catch (TargetParameterCountException) { }
            }

            foreach (var item in sourceCopy.GetType()
                .GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite)
                .ToList())
            {
                // Indexers throw TargetParameterCountException when read without an index;
                // catching it skips them and the loop continues with the remaining properties.
                try
                {
                    item.SetValue(target, item.GetValue(sourceCopy));
                }
                catch (TargetParameterCountException) { }
            }
            return target;
        }


        private static object ListCopy(IMapper mapper, object source, object target)
        {
            var sourceList = (source as IEnumerable<object>).ToList();
            var targetList = ((IEnumerable<object>)target).ToList();
            // Example: 3 source items and 3 target items update the targets in place, pairwise by
            // index; with 0 targets, 3 new elements are mapped and added; 3 against 2 throws.
            if (sourceList.Count == targetList.Count)
            {
                for (int i = 0; i < sourceList.Count; i++)
                {
                    ObjectCopy(mapper, sourceList[i], targetList[i]);
                }
            }
            else if (targetList.Count == 0)
            {
                var targetDestination = target as System.Collections.IList;
                if (targetDestination == null)
                {
                    throw new InvalidOperationException($"{target}为实现IList接口");
                }
                // The element type comes from the target's first generic argument, e.g. Foo for
                // List<Foo>.
                var arg = target.GetType().GetGenericArguments()[0];
                foreach (var item in sourceList)
                {
                    targetDestination.Add(Map(mapper, item, arg));
                }
            }
            else
            {
                throw new InvalidOperationException($"{target}数量只能为0或等于{source}的数量");
            }

            return target;
        }
    }
}
