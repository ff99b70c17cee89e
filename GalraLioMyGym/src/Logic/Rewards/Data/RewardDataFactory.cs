/*
 * Keeps a list of reward converters and picks, for each request, the first one that accepts the
 * given reward or data object. The constructor fills the list by scanning every loaded assembly
 * for classes that carry RegisterRewardDataConverterAttribute and implement IRewardDataConverter.
 * Further converters can be added by hand afterwards. CreateReward and CreateData both log any
 * exception raised while finding or running a converter and then rethrow it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Logic.Rewards.Data
{
    public sealed class RewardDataFactory : IRewardDataFactory
    {
        /// <summary>
        /// Appends after the converters found by the constructor's scan, so if both accept the same
        /// type, the scanned one is chosen first. Adding the same converter twice is not prevented.
        /// </summary>
        public void RegisterConverter<TReward, TRewardData>(RewardDataConverter<TReward, TRewardData> converter)
            where TReward : Reward
            where TRewardData : RewardData
        {
            _converters.Add(converter);
        }

        private readonly List<IRewardDataConverter>
            _converters = new List<IRewardDataConverter>();

        public RewardDataFactory()
        {
            // The scan runs once per factory instance, so every new factory reflects over all
            // loaded assemblies again.
            GetRegisters();
        }

        public Reward CreateReward(RewardData rewardData)
        {
            Reward reward;
            try
            {
                // First throws InvalidOperationException when no converter accepts the data; the
                // catch below logs that and rethrows it.
                var converter = _converters.First(t => t.CanConvertObject(rewardData));
                reward = converter.CreateObject(rewardData);
            }
            catch (Exception e)
            {
                Debug.Log($"Can't find converter for {rewardData.GetType().FullName}, more information: '{e}'");
                // A bare throw keeps the original exception and stack trace, so callers see the
                // real failure after the log line.
                throw;
            }

            return reward;
        }

        public RewardData CreateData(Reward reward)
        {
            RewardData rewardData;
            try
            {
                // Same lookup as CreateReward but through CanConvertData, so each converter is
                // asked separately about each direction.
                var converter = _converters.First(t => t.CanConvertData(reward));
                rewardData = converter.CreateData(reward);
            }
            catch (Exception e)
            {
                Debug.Log($"Can't find converter for {reward.GetType().FullName}, more information: '{e}'");
                throw;
            }

            return rewardData;
        }

        private void GetRegisters()
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in assemblies)
            {
                foreach (Type type in assembly.GetTypes())
                {
                    var attributes = type.GetCustomAttributes<RegisterRewardDataConverterAttribute>();
                    // Types without the attribute are skipped before the more costly interface
                    // check.
                    if (!attributes.Any())
                    {
                        continue;
                    }

                    // Abstract classes and classes that have the attribute but do not implement
                    // IRewardDataConverter are skipped, since neither could be created and used
                    // here.
                    if (!type.GetInterfaces().Contains(typeof(IRewardDataConverter))
                        || type.IsAbstract)
                        continue;

                    // Passing true lets a non-public parameterless constructor be used; a class
                    // with no parameterless constructor makes this call throw.
                    _converters.Add((IRewardDataConverter) Activator.CreateInstance(type, true));
                }
            }
        }
    }

    /// <summary>
    /// Marks a converter class for the automatic scan; it carries no data and can only be put on
    /// classes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegisterRewardDataConverterAttribute : Attribute
    {
    }
}
