#!/usr/bin/env bash
# Stand-in LAN: two network namespaces joined by a veth pair, the phone's (wlan0,
# 198.51.100.10/24) and the devices' (eth0, 198.51.100.2/24), addresses from a documentation
# range that is never routed. The device stand-in runs in the devices' namespace; the given
# command runs in the phone's. Nothing of it reaches this machine's own network. Everything is
# removed on exit, and an earlier run's leftovers before the start.
#   lan.sh run <command...>     the LAN with the devices, the command on the phone
#   lan.sh alone <command...>   the phone in a namespace of its own with only loopback
set -euo pipefail
root="$(cd "$(dirname "$0")/../.." && pwd)"
phone=mf-phone devices=mf-devices alone=mf-alone
export DEVICES_LOG="${DEVICES_LOG:-$root/devices.log}"
devices_log="$DEVICES_LOG"
devices_pid=

cleanup() {
  [ -n "$devices_pid" ] && kill "$devices_pid" 2>/dev/null || true
  for ns in $phone $devices $alone; do
    ip netns pids "$ns" 2>/dev/null | xargs -r kill 2>/dev/null || true
    ip netns del "$ns" 2>/dev/null || true
  done
}

ready_ipv6() {
  for _ in $(seq 100); do
    [ -z "$(ip -n "$1" -6 addr show dev "$2" tentative)" ] && [ -n "$(ip -n "$1" -6 addr show dev "$2" scope link)" ] && return 0
    sleep 0.1
  done
  echo "lan: IPv6 on $1/$2 not ready" >&2; return 1
}

mode="${1:-}"; shift || true
[ -n "$mode" ] && [ $# -gt 0 ] || { echo "usage: lan.sh run|alone <command...>" >&2; exit 2; }
cleanup
trap cleanup EXIT

if [ "$mode" = alone ]; then
  ip netns add $alone
  ip -n $alone link set lo up
  ip netns exec $alone "$@"
  exit $?
fi

ip netns add $phone
ip netns add $devices
ip link add mf-phone0 type veth peer name mf-dev0
ip link set mf-phone0 netns $phone
ip link set mf-dev0 netns $devices
ip -n $phone link set mf-phone0 name wlan0
ip -n $devices link set mf-dev0 name eth0
for ns in $phone $devices; do ip -n $ns link set lo up; done
ip -n $phone addr add 198.51.100.10/24 dev wlan0
ip -n $devices addr add 198.51.100.2/24 dev eth0
ip -n $phone link set wlan0 up
ip -n $devices link set eth0 up
ready_ipv6 $phone wlan0
ready_ipv6 $devices eth0

ip netns exec $devices dotnet "$root/stubs/Devices/bin/Debug/net10.0/Devices.dll" ${DEVICES_FILE:-} >"$devices_log" 2>&1 &
devices_pid=$!
for _ in $(seq 100); do grep -q listening "$devices_log" 2>/dev/null && break; sleep 0.1; done

ip netns exec $phone "$@"
