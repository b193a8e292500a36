#!/bin/sh
# Runs a command inside the project's network namespace "scales", made afresh each time, so that
# the terminal search (a ping of each local /24, UDP broadcast, TCP and COM probes) reaches nothing
# beyond this machine: 192.0.2.1/24 on a veth pair, this machine's name resolving to 192.0.2.1, and
# /dev/null bound over each /dev/ttyS*. The pair's other end is a second namespace, "scales-lan",
# holding the rest of 192.0.2.0/24: hosts that answer a ping and run no terminal. Under Mono each
# unanswered ping holds a pool thread for its 3 s timeout, and the pool grows too slowly for the
# search's callbacks to run within its wait. Needs root. Starts Xvfb when there is no DISPLAY, and
# points fontconfig at stubs/fonts.conf, so that Mono measures the forms' fonts as Windows does.
NS=scales
LAN=scales-lan
ip netns del $NS 2>/dev/null
ip netns del $LAN 2>/dev/null
set -e
ip netns add $NS
ip netns add $LAN
ip -n $NS link add veth0 type veth peer name veth1 netns $LAN
ip -n $NS addr add 192.0.2.1/24 dev veth0
ip -n $NS link set lo up
ip -n $NS link set veth0 up
ip -n $NS route add default dev veth0
ip -n $LAN addr add 192.0.2.2/24 dev veth1
seq 3 254 | sed 's|.*|addr add 192.0.2.&/32 dev veth1|' | ip -n $LAN -batch -
ip -n $LAN link set veth1 up
mkdir -p /etc/netns/$NS
printf '127.0.0.1 localhost\n192.0.2.1 %s\n' "$(hostname)" > /etc/netns/$NS/hosts
FONTCONFIG_FILE=$(cd "$(dirname "$0")" && pwd)/fonts.conf
export FONTCONFIG_FILE
set +e
if [ -z "$DISPLAY" ]; then
  Xvfb :99 -nolisten tcp >/dev/null 2>&1 &
  XVFB=$!
  export DISPLAY=:99
  sleep 1
fi
ip netns exec $NS sh -c 'for t in /dev/ttyS*; do [ -e "$t" ] && mount --bind /dev/null "$t"; done; exec "$@"' sh "$@"
rc=$?
[ -n "$XVFB" ] && kill $XVFB
ip netns del $NS
ip netns del $LAN
exit $rc
