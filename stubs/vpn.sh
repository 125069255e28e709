#!/usr/bin/env bash
# Stand-in for the VPN: a network namespace with a veth pair that is up and holds a 26.x
# address, the service stand-in RvControlSvc (stubs/RvControlSvc.c) running there, and the
# given command run inside it. Everything is removed when the command ends. Needs root.
#   stubs/vpn.sh [--desligada] [26.x.x.x] command...
#   --desligada: the service runs with no TCP socket, as when the VPN channel is down.
set -eu
aqui=$(cd "$(dirname "$0")" && pwd)
servico=()
if [ "${1:-}" = "--desligada" ]; then servico=(--desligada); shift; fi
ip=26.18.52.86
case "${1:-}" in 26.*) ip=$1; shift ;; esac

ns=vpn$$
dir=$(mktemp -d)
limpar() {
    [ -n "${pid:-}" ] && kill "$pid" 2>/dev/null
    ip netns del "$ns" 2>/dev/null
    rm -rf "$dir"
}
trap limpar EXIT
gcc -O2 -o "$dir/RvControlSvc" "$aqui/RvControlSvc.c"

ip netns add "$ns"
ip -n "$ns" link set lo up
ip -n "$ns" link add vpn0 type veth peer name vpn1
ip -n "$ns" addr add "$ip/8" dev vpn0
ip -n "$ns" link set vpn0 up
ip -n "$ns" link set vpn1 up

ip netns exec "$ns" "$dir/RvControlSvc" "${servico[@]}" &
pid=$!
ip netns exec "$ns" "$@"
